using System.Collections;
using System.Windows.Controls;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Tools.Command.ParameterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;

namespace SyreLio.View.Tools.GmasParameterExplorer
{
    /// <summary>
    /// Interaction logic for ParametersExplorerToolView.xaml: the parameter explorer's tool view,
    /// showing the parameters of the selected target's model.
    /// </summary>
    public partial class ParametersExplorerToolView : UserControl, IToolView, IHelpService
    {
        public ParametersExplorerToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The explorer model is the view's DataContext; a model of another type leaves none.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return DataContext as ParametersExplorerModel; }
            set { DataContext = value as ParametersExplorerModel; }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }

        /// <summary>
        /// The grid's selected nodes are the rows that the tab's commands write.
        /// </summary>
        private void parametersTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = DataContext as ParametersExplorerModel;
            if (model != null && model.SelectedModel != null)
                model.SelectedModel.SelectedItems = new ArrayList(parametersTree.SelectedItems);
        }

        /// <summary>
        /// A committed edit is written to the device or the file of the selected rows.
        /// </summary>
        private void parametersTree_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
                CommandRepository.Instance.GetCommand(typeof(UpdateParameterCommand)).Execute(DataContext);
        }
    }
}
