using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of ParametersExplorerRibbonViewModel: the parameter explorer's files, devices,
    /// comparison, search and columns. Only loads the XAML; its resources hold the tab item under
    /// the view model's ViewKey.
    /// </summary>
    public partial class ParametersExplorerRibbonView : UserControl
    {
        public ParametersExplorerRibbonView()
        {
            InitializeComponent();
        }
    }
}
