namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
    using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload;

    /// <summary>
    /// Interaction logic for GMASUserFilesPageView.xaml: the page of the workspace files download
    /// over GMASUserFilesViewModel. The item picked in the directory tree is the page's
    /// SelectedDirectory, the one picked in the controllers' tree its SelectedItemsGmasList.
    /// </summary>
    public partial class GMASUserFilesPageView
    {
        public GMASUserFilesPageView()
        {
            InitializeComponent();
        }

        private void Directories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as GMASUserFilesViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedDirectory = e.NewValue as ISelectedTreeItem;
            }
        }

        private void Gmas_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as GMASUserFilesViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedItemsGmasList = e.NewValue == null ? new ObservableCollection<object>() : new ObservableCollection<object> { e.NewValue };
            }
        }
    }
}
