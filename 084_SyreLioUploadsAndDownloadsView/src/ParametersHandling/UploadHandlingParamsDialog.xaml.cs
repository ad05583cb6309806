namespace SyreLio.UploadsAndDownloads.View.ParametersHandling
{
    using System.IO;
    using System.Windows;
    using Microsoft.Win32;
    using SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling;

    /// <summary>
    /// Interaction logic for UploadHandlingParamsDialog.xaml: the devices checked in the workspace
    /// tree are uploaded into one parameters file. The dialog is opened without a data context,
    /// so it creates its own view model.
    /// </summary>
    public partial class UploadHandlingParamsDialog
    {
        public UploadHandlingParamsDialog()
        {
            InitializeComponent();
            DataContext = new UploadHandlingParametersViewModel();
        }

        /// <summary>
        /// Picks the file the upload writes.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as UploadHandlingParametersViewModel;
            if (viewModel == null)
            {
                return;
            }
            var dialog = new SaveFileDialog
            {
                Title = viewModel.BrowseFileTitle,
                Filter = Properties.Resources.ParamHandlingBrowseFilter,
                FileName = Path.GetFileName(viewModel.UpDownloadFilePath),
                InitialDirectory = Path.GetDirectoryName(viewModel.UpDownloadFilePath)
            };
            if (dialog.ShowDialog(this) == true)
            {
                viewModel.UpDownloadFilePath = dialog.FileName;
            }
        }
    }
}
