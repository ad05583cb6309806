using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of FloatingToolsRibbonViewModel: opens a tool in a floating window. Only loads the XAML;
    /// its resources hold the tab item under the view model's ViewKey.
    /// </summary>
    public partial class FloatingToolsRibbonView : UserControl
    {
        public FloatingToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
