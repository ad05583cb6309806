namespace SyreLio.UploadsAndDownloads.View.ParametersHandling
{
    using System.IO;
    using System.Windows;
    using Microsoft.Win32;
    using SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling;

    /// <summary>
    /// Interaction logic for DownloadHandlingParamsDialog.xaml: the devices of a parameters file
    /// are matched to the workspace's devices and downloaded to them. The dialog is opened without
    /// a data context, so it creates its own view model.
    /// </summary>
    public partial class DownloadHandlingParamsDialog
    {
        public DownloadHandlingParamsDialog()
        {
            InitializeComponent();
            DataContext = new DownloadHandlingParamsViewModel();
        }

        /// <summary>
        /// Picks the parameters file and reads its devices as the sources.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as DownloadHandlingParamsViewModel;
            if (viewModel == null)
            {
                return;
            }
            var dialog = new OpenFileDialog
            {
                Title = viewModel.BrowseFileTitle,
                Filter = Properties.Resources.ParamHandlingBrowseFilter,
                InitialDirectory = Directory.Exists(viewModel.UpDownloadFilePath) ? viewModel.UpDownloadFilePath : Path.GetDirectoryName(viewModel.UpDownloadFilePath)
            };
            if (dialog.ShowDialog(this) == true)
            {
                viewModel.UpDownloadFilePath = dialog.FileName;
                viewModel.SourceVM.InitDataSource(dialog.FileName);
            }
        }
    }
}
