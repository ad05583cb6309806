using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    /// <summary>
    /// Holds the drive programming build and run tab in its resources; the tab takes
    /// DriveProgrammingBuildRunRibbonViewModel as its DataContext.
    /// </summary>
    public partial class DriveProgrammingBuildRunRibbonView : UserControl
    {
        public DriveProgrammingBuildRunRibbonView()
        {
            InitializeComponent();
        }
    }
}
