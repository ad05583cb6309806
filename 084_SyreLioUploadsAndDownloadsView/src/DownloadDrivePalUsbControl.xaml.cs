namespace SyreLio.UploadsAndDownloads.View
{
    /// <summary>
    /// Interaction logic for DownloadDrivePalUsbControl.xaml
    /// </summary>
    public partial class DownloadDrivePalUsbControl
    {
        public DownloadDrivePalUsbControl()
        {
            InitializeComponent();
        }
    }
}
