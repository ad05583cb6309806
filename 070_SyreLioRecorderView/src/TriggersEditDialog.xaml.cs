using System.Windows;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;

namespace SyreLio.Recorder.View
{
    /// <summary>
    /// Edits the trigger of the recorder's setup. It closes when its model asks (save or cancel).
    /// </summary>
    public partial class TriggersEditDialog : Window
    {
        private readonly TriggerEditViewModel _viewModel;

        public TriggersEditDialog(SignalsSetupEditorBaseModel model)
        {
            InitializeComponent();
            _viewModel = new TriggerEditViewModel(model);
            _viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsCloseDialog" && _viewModel.IsCloseDialog == true)
                    Close();
            };
            DataContext = _viewModel;
        }

        /// <summary>
        /// A tree's selected item can't be bound: the signal clicked is handed to the model.
        /// </summary>
        private void SignalsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _viewModel.SignalMetaDataSelected = e.NewValue;
        }
    }
}
