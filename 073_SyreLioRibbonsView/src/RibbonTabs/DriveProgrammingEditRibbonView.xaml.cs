using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Holds the drive programming edit tab in its resources; the tab takes
    /// DriveProgrammingEditRibbonViewModel as its DataContext.
    /// </summary>
    public partial class DriveProgrammingEditRibbonView : UserControl
    {
        public DriveProgrammingEditRibbonView()
        {
            InitializeComponent();
        }
    }
}
