using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of ToolsRibbonViewModel: a group for each tool of the toolset that has one, after the
    /// tab's first group. Only loads the XAML; its resources hold the tab item under the view
    /// model's ViewKey.
    /// </summary>
    public partial class ToolsRibbonView : UserControl
    {
        public ToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
