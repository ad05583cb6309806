namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    /// <summary>
    /// Interaction logic for UserProgramsPageView.xaml: the page of the workspace files download over UserProgramsViewModel.
    /// </summary>
    public partial class UserProgramsPageView
    {
        public UserProgramsPageView()
        {
            InitializeComponent();
        }
    }
}
