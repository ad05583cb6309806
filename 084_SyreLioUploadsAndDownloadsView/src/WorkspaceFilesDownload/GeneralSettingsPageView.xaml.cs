namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    /// <summary>
    /// Interaction logic for GeneralSettingsPageView.xaml: the page of the workspace files download over GeneralSettingsViewModel.
    /// </summary>
    public partial class GeneralSettingsPageView
    {
        public GeneralSettingsPageView()
        {
            InitializeComponent();
        }
    }
}
