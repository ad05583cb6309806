using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs.Tools
{
    /// <summary>
    /// Holds the terminal tool's group box, which the tools tab takes out of the ContentControl
    /// and gives TerminalToolsRibbonVM as its DataContext.
    /// </summary>
    public partial class TerminalToolsRibbonView : UserControl
    {
        public TerminalToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
