using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Tab of ViewsRibbonViewModel: the current perspective's layout and the tools of its panels.
    /// Only loads the XAML; its resources hold the tab item under the view model's ViewKey.
    /// </summary>
    public partial class ViewsRibbonView : UserControl
    {
        public ViewsRibbonView()
        {
            InitializeComponent();
        }
    }
}
