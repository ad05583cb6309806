using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Ribbons.ViewModel.RibbonTabs.Tools;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.Ribbons
{
    /// <summary>
    /// The terminal's panel in the tools tab, borrowed as the tools tab borrows it for a terminal.
    /// </summary>
    public class TerminalToolsRibbonTests
    {
        [Fact]
        public void TheExtendedButtonShowsAndHidesTheTerminalsExtendedParameters()
        {
            Definitions.Load();
            var terminal = (SmartTerminalToolModel)ToolModelFactory.Instance.GetToolModel("SmartTerminalToolModel");
            var panel = (TerminalToolsRibbonVM)RibbonsDynamicsToolVMFactory.Instance.BorrowPanel("SmartTerminalToolModel", typeof(ToolsRibbonViewModel));
            panel.ToolModel = terminal;

            panel.ShowExtendedCommand.Execute(null);
            Assert.True(terminal.VisibleExtended);
            panel.ShowExtendedCommand.Execute(null);
            Assert.False(terminal.VisibleExtended);
        }
    }
}
