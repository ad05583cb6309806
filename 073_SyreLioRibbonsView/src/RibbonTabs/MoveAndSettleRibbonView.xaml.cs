using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Holds the move and settle tab in its resources; the tab takes MoveAndSettleRibbonViewModel
    /// as its DataContext.
    /// </summary>
    public partial class MoveAndSettleRibbonView : UserControl
    {
        public MoveAndSettleRibbonView()
        {
            InitializeComponent();
        }
    }
}
