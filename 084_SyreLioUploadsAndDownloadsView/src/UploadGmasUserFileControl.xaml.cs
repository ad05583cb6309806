namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for UploadGmasUserFileControl.xaml
    /// </summary>
    public partial class UploadGmasUserFileControl
    {
        public UploadGmasUserFileControl()
        {
            InitializeComponent();
        }
    }
}
