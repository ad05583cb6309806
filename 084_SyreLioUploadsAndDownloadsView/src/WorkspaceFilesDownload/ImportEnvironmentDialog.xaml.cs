namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    /// <summary>
    /// Interaction logic for ImportEnvironmentDialog.xaml
    /// </summary>
    public partial class ImportEnvironmentDialog
    {
        public ImportEnvironmentDialog()
        {
            InitializeComponent();
        }
    }
}
