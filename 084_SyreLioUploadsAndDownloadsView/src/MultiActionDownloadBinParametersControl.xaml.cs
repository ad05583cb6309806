namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for MultiActionDownloadBinParametersControl.xaml
    /// </summary>
    public partial class MultiActionDownloadBinParametersControl
    {
        public MultiActionDownloadBinParametersControl()
        {
            InitializeComponent();
        }
    }
}
