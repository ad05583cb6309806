namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    /// <summary>
    /// Interaction logic for FirmwarePageView.xaml: the page of the workspace files download over FirmwareViewModel.
    /// </summary>
    public partial class FirmwarePageView
    {
        public FirmwarePageView()
        {
            InitializeComponent();
        }
    }
}
