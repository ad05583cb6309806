namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for MultiActionDownloadTxtParametersControl.xaml
    /// </summary>
    public partial class MultiActionDownloadTxtParametersControl
    {
        public MultiActionDownloadTxtParametersControl()
        {
            InitializeComponent();
        }
    }
}
