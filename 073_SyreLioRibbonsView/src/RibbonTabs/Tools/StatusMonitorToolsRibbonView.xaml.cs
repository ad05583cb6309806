using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs.Tools
{
    /// <summary>
    /// Holds the status monitor tool's group box, which the tools tab takes out of the
    /// ContentControl and gives StatusMonitorToolsRibbonVM as its DataContext.
    /// </summary>
    public partial class StatusMonitorToolsRibbonView : UserControl
    {
        public StatusMonitorToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
