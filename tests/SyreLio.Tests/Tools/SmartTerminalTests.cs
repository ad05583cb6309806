using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Ribbons.ViewModel.RibbonTabs.Tools;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.View.Tools.Drive;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The drive's smart terminal on a drive of the stand-in, with its panel of the tools tab. The
    /// terminal itself (SmartTerminalView) is a Windows Forms control and runs here: a line is typed
    /// in its command box and sent by its Enter handler's SendCommandLine. The tab's Stop Trace and
    /// Load and Play first ask for a file in a modal dialog, which the tests don't open: Stop then
    /// writes the tool's trace command bodies to the .rcd and its trace text to the .txt, which the
    /// test reads from the tool; Load and Play gives the file to the tool's LoadAndPlayTerminalFile,
    /// which the test calls with its file.
    /// </summary>
    public class SmartTerminalTests
    {
        [Fact]
        public void TwoLinesTypedWhileTracingAreInTheRecordAndTheTextThatStopWrites()
        {
            Run((terminal, panel, view, drive, folder) =>
            {
                panel.StartTraceCommand.Execute(null);
                TypeAndEnter(view, "SP=4321");
                TypeAndEnter(view, "SP");

                Assert.Equal(new[] { "SP=4321", "SP" }, TerminalCommands.Instance.Commands.Skip(TerminalCommands.Instance.Commands.Count - 2));
                Assert.Equal(new[] { "SP=4321", "SP" }, terminal.TraceCommands.Select(c => c.CommandBody));
                string[] shown = terminal.TerminalTraceText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[] { "SP=4321", "SP" }, shown.Take(2));
                Assert.EndsWith("SP=4321", shown.Last());
            });
        }

        [Fact]
        public void AFilePlayedByLoadAndPlayReachesTheDriveAndIsShownWithItsAnswer()
        {
            Run((terminal, panel, view, drive, folder) =>
            {
                string file = Path.Combine(folder, "play.txt");
                File.WriteAllText(file, "AC=300000\r\nAC\r\n");
                terminal.LoadAndPlayTerminalFile(file);

                Assert.Equal("300000", StandInDrive.Read(drive, "AC"));
                string[] shown = terminal.TerminalText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("AC=300000;AC;", shown[0]);
                Assert.EndsWith("AC=300000", shown.Last());
            });
        }

        static void TypeAndEnter(SmartTerminalView view, string line)
        {
            view.Controls.OfType<TextBox>().Single().Text = line;
            view.SendCommandLine();
        }

        /// <summary>
        /// A connected drive of the stand-in in the workspace; the terminal from the definitions,
        /// shown and activated on the drive activity's current toolset, with its panel of the tools
        /// tab (borrowed as the tab borrows it) whose target list picks the drive, and its terminal
        /// control as its tool view hands it the tool.
        /// </summary>
        static void Run(Action<SmartTerminalToolModel, TerminalToolsRibbonVM, SmartTerminalView, SingleAxisTargetModel, string> test)
        {
            StandInDrive.InWorkspace((toolset, drives) =>
            {
                var context = SynchronizationContext.Current;
                string folder = Path.Combine(Path.GetTempPath(), "terminal-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                var terminal = (SmartTerminalToolModel)ToolModelFactory.Instance.GetToolModel("SmartTerminalToolModel");
                terminal.Visible = true;
                toolset.ActivateTool(terminal);
                var panel = (TerminalToolsRibbonVM)RibbonsDynamicsToolVMFactory.Instance.BorrowPanel("SmartTerminalToolModel", typeof(ToolsRibbonViewModel));
                panel.ToolModel = terminal;
                panel.TargetSelection.SelectedTarget = drives[0];
                try
                {
                    // A Windows Forms control leaves the thread a Forms context that nothing pumps
                    // after the test: the one it had is put back.
                    using (var view = new SmartTerminalView { ToolModel = terminal })
                        test(terminal, panel, view, drives[0], folder);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                    terminal.Deactivate();
                    Directory.Delete(folder, true);
                }
            }, "Drive01");
        }
    }
}
