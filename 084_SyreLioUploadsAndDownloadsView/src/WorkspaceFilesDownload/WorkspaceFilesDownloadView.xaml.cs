namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    using System.ComponentModel;
    using System.Windows;
    using SyreLio.Core.UI.WPF.TreeWithPages;
    using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload;

    /// <summary>
    /// Interaction logic for WorkspaceFilesDownloadView.xaml: the page tree on the left, the
    /// current page on the right; its view model (WorkspaceFilesDownloadViewModel) is the
    /// DataContext the launcher sets.
    /// </summary>
    public partial class WorkspaceFilesDownloadView
    {
        public WorkspaceFilesDownloadView()
        {
            InitializeComponent();
        }

        private void PagesTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as WorkspaceFilesDownloadViewModel;
            var page = e.NewValue as IPageModel;
            if (viewModel != null && page != null)
            {
                viewModel.CurrentPage = page;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing offers to save unsaved settings (the view model's CloseWindowCmd).
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as WorkspaceFilesDownloadViewModel;
            if (viewModel != null && viewModel.CloseWindowCmd != null)
            {
                viewModel.CloseWindowCmd.Execute(null);
            }
        }
    }
}
