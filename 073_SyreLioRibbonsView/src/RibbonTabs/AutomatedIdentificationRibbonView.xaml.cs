using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Holds the automated identification tab in its resources; the tab takes
    /// AutomatedIdentificationRibbonViewModel as its DataContext.
    /// </summary>
    public partial class AutomatedIdentificationRibbonView : UserControl
    {
        public AutomatedIdentificationRibbonView()
        {
            InitializeComponent();
        }
    }
}
