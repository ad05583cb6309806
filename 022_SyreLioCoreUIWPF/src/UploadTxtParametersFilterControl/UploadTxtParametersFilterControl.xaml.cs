namespace SyreLio.Core.UI.WPF.UploadTxtParametersFilterControl
{
    using System.ComponentModel;
    using System.Windows.Controls;
    using SyreLio.Core.UI.WPF.UploadTxtParametersFilter;

    /// <summary>
    /// The three array choices of a parameters upload and, for the custom one, the per-array
    /// filters, shown for the given view model.
    /// </summary>
    public partial class UploadTxtParametersFilterControl : UserControl
    {
        private readonly UploadTxtParametersFilterViewModel _viewModel;

        public UploadTxtParametersFilterControl(UploadTxtParametersFilterViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            ShowState();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RadioButtonsState")
            {
                ShowState();
            }
        }

        /// <summary>
        /// Checks the radio button of the view model's state.
        /// </summary>
        private void ShowState()
        {
            var state = _viewModel != null ? _viewModel.RadioButtonsState : ArrayCurrentState.UploadAll;
            uploadAllRadio.IsChecked = state == ArrayCurrentState.UploadAll;
            ignoreAllRadio.IsChecked = state == ArrayCurrentState.IgnoreAll;
            customRadio.IsChecked = state == ArrayCurrentState.Custom;
        }
    }
}
