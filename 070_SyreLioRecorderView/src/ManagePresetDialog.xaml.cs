using System.ComponentModel;
using System.Windows;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;

namespace SyreLio.Recorder.View
{
    /// <summary>
    /// Lists the recorder's presets to load, save or remove. Shown as a dialog, its result tells
    /// whether the list of presets changed.
    /// </summary>
    public partial class ManagePresetDialog : Window
    {
        private readonly ManagePresetViewModel _viewModel;

        public ManagePresetDialog(RecorderToolModel toolModel)
        {
            InitializeComponent();
            _viewModel = new ManagePresetViewModel(toolModel);
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            Closing += (sender, e) => _viewModel.WindowClosing.Execute(e);
            DataContext = _viewModel;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPresetsListChanged" && _viewModel.IsPresetsListChanged != null && DialogResult == null)
            {
                DialogResult = _viewModel.IsPresetsListChanged;
            }
        }
    }
}
