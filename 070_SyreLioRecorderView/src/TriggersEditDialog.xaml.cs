using System.Windows;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;

namespace SyreLio.Recorder.View
{
    /// <summary>
    /// Edits the trigger of the recorder's setup.
    /// </summary>
    public partial class TriggersEditDialog : Window
    {
        public TriggersEditDialog(SignalsSetupEditorBaseModel model)
        {
            InitializeComponent();
            DataContext = new TriggerEditViewModel(model);
        }
    }
}
