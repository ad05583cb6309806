using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs.Tools
{
    /// <summary>
    /// Holds the drive multi-axis motion tool's group box, which the tools tab takes out of the
    /// ContentControl and gives DriveMultiAxisMotionToolsRibbonVM as its DataContext.
    /// </summary>
    public partial class DriveMultiAxisMotionToolsRibbonView : UserControl
    {
        public DriveMultiAxisMotionToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
