using System.Windows.Controls;
using SyreLio.Core.Model;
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
            get { return ((IHelpService)ToolModel).HelpKey; }
        }
    }
}
