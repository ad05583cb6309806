using System;
using System.Linq;
using System.Threading;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.GmasScriptManager.Command;
using SyreLio.GmasScriptManager.Command.RunCommands;
using SyreLio.GmasScriptManager.Model;
using SyreLio.Main.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using Xunit;
using BufferMode = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Tests.ScriptManager
{
    /// <summary>
    /// Saving the script and loading it back is not part of this test: under Mono, XamlServices
    /// (SaveScriptModelToFile, LoadScriptFileCommand) fails before it reads or writes anything,
    /// since Mono's System.Xaml and WindowsBase both map the xaml namespace to the CLR namespace
    /// System.Windows.Markup and Mono's XamlSchemaContext adds that key twice.
    /// </summary>
    public class ControllerScriptTests
    {
        [Fact]
        public void TheTabsRunStepAndStopButtonsRunAScriptOnTheController()
        {
            Definitions.Load();
            string folder = StandInController.Folder("script");
            var thread = new GmasScriptRunningThread();
            GMASNetworkTargetModel drive = null;
            try
            {
                StandInController.Open(folder);
                var controller = StandInController.Add(folder, out drive);
                StandInController.Connect(controller);
                Assert.True(controller.Connected);
                StandInController.ToOperationMode(controller);
                var comm = (IGMASCommunication)controller.Communication;
                // The bulk reading brings the controller's mode.
                Assert.True(SpinWait.SpinUntil(() => controller.IsOperationalMode, TimeSpan.FromSeconds(10)));
                double start = Position(comm, drive);

                // The tool on the controller, as its view sets it up: the controller's axes, the
                // running thread on the tool's runtime, and the panel following run and stop.
                var tool = (GmasScriptManagerToolModel)ToolModelFactory.Instance.GetToolModel("GmasScriptManagerToolModel");
                tool.SelectedTarget = controller;
                var axes = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroChildren(controller.Name, ref axes);
                tool.UpdateAxisTargets(axes);
                tool.Visible = true;
                thread.Start(tool.RuntimeModel);
                tool.StartRunning += delegate { };
                tool.StopRunning += delegate { };
                Assert.Same(drive, tool.SelectedAxisTarget);

                // The script manager's tab, handed the tool as the ribbon container hands it. The tab
                // then works out its buttons on WPF's dispatcher (Application.Current), which Mono
                // lacks: that step stops here, after the tab has handed the tool to its commands.
                var ribbon = (MaestroScriptManagerRibbonViewModel)RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).Single();
                var wpf = Record.Exception(() => ribbon.ToolModel = tool);
                Assert.Contains("System.Windows.Application", wpf.Message);

                // Run on an empty script does nothing.
                ribbon.RunScriptCommand.Execute(null);
                Assert.Equal(GmasScriptRunningState.Stop, tool.RuntimeModel.RunningState);
                Assert.False(tool.IsRunning);

                // Power on and two moves picked from the axis commands and added, then the moves' targets.
                var add = CommandRepository.Instance.GetCommand(typeof(AddScriptCommandCommand));
                foreach (var id in new[] { "PowerOnCommand", "MoveAbsoluteCommand", "MoveAbsoluteCommand" })
                {
                    tool.AvailableCommand = tool.AxisCommandRepository.FindCommandByID(id);
                    add.Execute(tool);
                }
                var lines = tool.ScriptModel.CommandList;
                Assert.Equal(new[] { "Power On", "Move Absolute", "Move Absolute" }, lines.Select(c => c.Name));
                lines[1].PropertyList.Single(p => p.Name == "Position").SetValue(start + 250.0);
                lines[2].PropertyList.Single(p => p.Name == "Position").SetValue(start + 500.0);

                // Run to cursor on the selected first move runs the power on and pauses there.
                tool.ScriptModel.SelectedCommands = new[] { lines[1] };
                ribbon.RunToCursorScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.RuntimeModel.RunningState == GmasScriptRunningState.Pause, TimeSpan.FromSeconds(20)));
                Assert.Same(lines[1], tool.ScriptModel.CurrentCommand);
                Assert.Equal(start, Position(comm, drive));
                tool.ScriptModel.SelectedCommands = new object[0];
                Thread.Sleep(200); // the thread's pass that parks it on the pause

                // The running thread parks on its next pass after the stop, resetting the script;
                // a button pressed before that would be parked with it.
                int resets = 0;
                tool.RuntimeModel.ResetCompletedEvent += delegate { Interlocked.Increment(ref resets); };
                ribbon.RunScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.RuntimeModel.RunningState == GmasScriptRunningState.Stop && resets > 0, TimeSpan.FromSeconds(20)));
                Assert.Equal(start + 500.0, Position(comm, drive));

                // Step runs the first line and pauses on the next.
                ribbon.StepOverScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.RuntimeModel.RunningState == GmasScriptRunningState.Pause, TimeSpan.FromSeconds(20)));
                Assert.Same(lines[0], tool.RuntimeModel.LastExecutedCommand);
                Assert.Same(lines[1], tool.ScriptModel.CurrentCommand);
                Thread.Sleep(200); // the thread's pass that parks it on the pause

                // Run goes on from there; Stop, pressed as the script reaches its last move, ends it
                // before that move.
                // (The button is pressed once the run has enabled it.)
                var stop = CommandRepository.Instance.GetCommand(typeof(StopScriptCommand));
                tool.ScriptModel.CurrentCommandChangedEvent += (s, e) =>
                {
                    if (tool.ScriptModel.CurrentCommand != lines[2]) return;
                    SpinWait.SpinUntil(() => stop.CanExecute(tool), TimeSpan.FromSeconds(5));
                    ribbon.StopScriptCommand.Execute(null);
                };
                ribbon.RunScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.RuntimeModel.RunningState == GmasScriptRunningState.Stop, TimeSpan.FromSeconds(20)));
                Assert.Equal(start + 250.0, Position(comm, drive));
            }
            finally
            {
                thread.Stop();
                // The stand-in controller outlives the test: its drive, powered on by the script, is powered off.
                drive?.Axis?.PowerOff(BufferMode.MC_ABORTING_MODE);
                StandInController.Clear(folder);
            }
        }

        private static double Position(IGMASCommunication comm, GMASNetworkTargetModel drive)
        {
            double position;
            var error = new GMAS_ERROR();
            Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.ReadParameterFromAxis(drive.Name, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0, out position, ref error));
            return position;
        }
    }
}
