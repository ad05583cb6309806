using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Holds the tuner tab in its resources; the tab takes TunerRibbonViewModel as its
    /// DataContext and each group box one of its RibbonPanels.
    /// </summary>
    public partial class TunerRibbonView : UserControl
    {
        public TunerRibbonView()
        {
            InitializeComponent();
        }
    }
}
