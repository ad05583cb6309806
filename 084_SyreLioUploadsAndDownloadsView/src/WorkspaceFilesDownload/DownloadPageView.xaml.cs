namespace SyreLio.UploadsAndDownloads.View.WorkspaceFilesDownload
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Forms;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload;

    /// <summary>
    /// Interaction logic for DownloadPageView.xaml: the page of the workspace files download over
    /// DownloadPageViewModel. When the page opens its validation message (OpenValidationMessage),
    /// the user is asked to confirm; the answer goes to the message's OK or Cancel command and
    /// closing the message (OpenValidationMessage false) lets the page go on.
    /// </summary>
    public partial class DownloadPageView
    {
        private DownloadPageViewModel _viewModel;

        public DownloadPageView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            _viewModel = DataContext as DownloadPageViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "OpenValidationMessage" || !_viewModel.OpenValidationMessage)
            {
                return;
            }
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var message = _viewModel.ValidationMessageVM;
                if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.PleaseConfirm, Properties.Resources.RunDownloadSequenceTxt, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    message.OkCommand.Execute(null);
                }
                else
                {
                    message.CancelCommand.Execute(null);
                }
                _viewModel.OpenValidationMessage = false;
            }));
        }
    }
}
