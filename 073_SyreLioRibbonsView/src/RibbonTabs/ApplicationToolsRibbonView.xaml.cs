using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Holds the application tools tab in its resources; the tab takes
    /// ApplicationToolsRibbonViewModel as its DataContext.
    /// </summary>
    public partial class ApplicationToolsRibbonView : UserControl
    {
        public ApplicationToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
