using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of SystemConfigurationRibbonViewModel: the workspace, its targets and their connections,
    /// on the node selected in the workspace tree. Only loads the XAML; its resources hold the tab
    /// item under the view model's ViewKey.
    /// </summary>
    public partial class SystemConfigurationRibbonView : UserControl
    {
        public SystemConfigurationRibbonView()
        {
            InitializeComponent();
        }
    }
}
