using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;

namespace SyreLio.GmasConfigurator.View
{
    /// <summary>
    /// Interaction logic for GmasConfiguratorToolView.xaml: the controller configurator's tool
    /// view. Its DataContext is the tree view model the tool model hands out as its Context (the
    /// class factory's GmasConfiguratorToolViewModel, given the tool model).
    /// </summary>
    public partial class GmasConfiguratorToolView : UserControl, IToolView, IHelpService
    {
        private GmasConfiguratorToolModel _toolModel;

        public GmasConfiguratorToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A model of another type leaves the view with none. The view model starts on the tool
        /// model's current page.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                var toolVM = DataContext as GmasConfiguratorToolVM;
                if (toolVM != null)
                {
                    toolVM.UnregisterModelEvents();
                }
                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
                }

                _toolModel = value as GmasConfiguratorToolModel;
                toolVM = _toolModel != null ? _toolModel.Context as GmasConfiguratorToolVM : null;
                DataContext = toolVM;

                if (toolVM != null)
                {
                    toolVM.RegisterModelEvents();
                    toolVM.CurrentPage = _toolModel.CurrentPage;
                    toolVM.InitializeTree();
                    _toolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                }
            }
        }

        /// <summary>
        /// The tool model has enabled the pages of the newly selected target's kind (controller,
        /// axis or group); the tree shows those.
        /// </summary>
        private void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            var toolVM = DataContext as GmasConfiguratorToolVM;
            if (toolVM != null)
            {
                toolVM.InitializeTree();
            }
        }

        /// <summary>
        /// The page picked in the tree becomes the current one, in the view model and, through it,
        /// in the tool model.
        /// </summary>
        private void PagesTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var toolVM = DataContext as GmasConfiguratorToolVM;
            var page = e.NewValue as IPageModel;
            if (toolVM != null && page != null)
            {
                toolVM.CurrentPage = page;
            }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
