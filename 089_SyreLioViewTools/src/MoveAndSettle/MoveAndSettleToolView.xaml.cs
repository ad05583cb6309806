using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.MoveAndSettle.ViewModel;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.MoveAndSettle
{
    /// <summary>
    /// Interaction logic for MoveAndSettleToolView.xaml: the move-and-settle tool's view. The tool
    /// model is its own view model and the view's DataContext.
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
                _toolModel = value as MoveAndSettleToolViewModel;
                DataContext = _toolModel;
            }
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
            get { return ((IHelpService)ToolModel).HelpKey; }
        }
    }
}
