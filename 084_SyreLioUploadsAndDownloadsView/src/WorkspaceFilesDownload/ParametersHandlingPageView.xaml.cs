namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    /// <summary>
    /// Interaction logic for ParametersHandlingPageView.xaml: the page of the workspace files download over ParametersHandlingViewModel.
    /// </summary>
    public partial class ParametersHandlingPageView
    {
        public ParametersHandlingPageView()
        {
            InitializeComponent();
        }
    }
}
