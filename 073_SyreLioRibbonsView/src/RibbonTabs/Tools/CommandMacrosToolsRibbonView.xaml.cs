using System.Windows.Controls;

namespace SyreLio.Ribbons.View.RibbonTabs.Tools
{
    /// <summary>
    /// Holds the command macros tool's group box, which the tools tab takes out of the
    /// ContentControl and gives CommandMacrosToolsRibbonVM as its DataContext.
    /// </summary>
    public partial class CommandMacrosToolsRibbonView : UserControl
    {
        public CommandMacrosToolsRibbonView()
        {
            InitializeComponent();
        }
    }
}
