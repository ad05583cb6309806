using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.ViewModel;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.MoveAndSettle
{
    /// <summary>
    /// Interaction logic for MoveAndSettleToolView.xaml: the move-and-settle tool's view. The tool
    /// model is its own view model and the view's DataContext. When the tool raises
    /// IsEditTestsOpening, the view opens the tests editor on the tool's tests.
    /// </summary>
    public partial class MoveAndSettleToolView : UserControl, IToolView, IHelpService
    {
        private MoveAndSettleToolViewModel _toolModel;

        public MoveAndSettleToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A model of another type leaves the view with none.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    _toolModel.PropertyChanged -= ToolModel_PropertyChanged;
                }
                _toolModel = value as MoveAndSettleToolViewModel;
                if (_toolModel != null)
                {
                    _toolModel.PropertyChanged += ToolModel_PropertyChanged;
                }
                DataContext = _toolModel;
            }
        }

        /// <summary>
        /// Opens the tests editor, modal, on the tool's tests, the test of the first selected step
        /// (the first test when none) and the experiment's settings.
        /// </summary>
        private void ToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsEditTestsOpening" || !_toolModel.IsEditTestsOpening)
            {
                return;
            }

            var settings = (MoveAndSettleExperimentSettingsModel)_toolModel.Model.ExperimentSettings;
            var step = _toolModel.SelectedExpStepRows.OfType<MoveAndSettleExpStepModel>().FirstOrDefault();
            var dialog = new EditTestsDialog(new EditTestsViewModel(settings.TestModelsList, step == null ? null : step.SingleTestModel, settings));
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        /// <summary>
        /// The step commands (insert, delete, cut, copy) act on the tool's selected steps, which
        /// follow the rows selected in the table.
        /// </summary>
        private void StepsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_toolModel == null || e.OriginalSource != stepsGrid)
            {
                return;
            }

            _toolModel.SelectedExpStepRows.Clear();
            foreach (ExpStepModel step in stepsGrid.SelectedItems)
            {
                _toolModel.SelectedExpStepRows.Add(step);
            }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
