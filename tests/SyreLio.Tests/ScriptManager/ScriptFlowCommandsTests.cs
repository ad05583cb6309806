using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Command;
using SyreLio.GmasScriptManager.Command.FileCommands;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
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
    /// The script manager's flow commands, taken from its axis catalog as its tree offers them.
    /// </summary>
    public class ScriptFlowCommandsTests
    {
        [Fact]
        public void AScriptsWaitLoopAndConditionRunOnTheController()
        {
            Definitions.Load();
            string folder = StandInController.Folder("script-flow");
            var thread = new GmasScriptRunningThread();
            GMASNetworkTargetModel drive = null;
            try
            {
                StandInController.Open(folder);
                var controller = StandInController.Add(folder, out drive);
                StandInController.Connect(controller);
                StandInController.ToOperationMode(controller);
                var comm = (IGMASCommunication)controller.Communication;
                Assert.True(SpinWait.SpinUntil(() => controller.IsOperationalMode, TimeSpan.FromSeconds(10)));
                double start = Position(comm, drive);
                var tool = Tool(controller);
                thread.Start(tool.RuntimeModel);
                tool.StartRunning += delegate { };
                tool.StopRunning += delegate { };
                var ribbon = (MaestroScriptManagerRibbonViewModel)RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).Single();
                Record.Exception(() => ribbon.ToolModel = tool); // stops at WPF's dispatcher, after handing the tool to its commands

                // Commands added at the end, or dropped on a row (before it), as the editor's drop does;
                // a loop and a condition bring their end line with them.
                var add = CommandRepository.Instance.GetCommand(typeof(AddScriptCommandCommand));
                var insert = CommandRepository.Instance.GetCommand(typeof(InsertScriptCommandCommand));
                Action<string, int?> put = (id, row) =>
                {
                    tool.AvailableCommand = tool.AxisCommandRepository.FindCommandByID(id);
                    tool.ScriptModel.DropRowIndex = row;
                    (row == null ? add : insert).Execute(tool);
                };
                put("PowerOnCommand", null);
                put("WaitTimeCommand", null);
                put("LoopCommand", null);
                put("MoveAbsoluteCommand", 3);
                put("MoveAbsoluteCommand", 4);
                put("ConditionCommand", null);
                put("MoveAbsoluteCommand", 7);
                var lines = tool.ScriptModel.CommandList;
                Assert.Equal(new[] { typeof(LoopCommand), typeof(EndLoopCommand), typeof(ConditionCommand), typeof(EndConditionCommand) },
                    new[] { lines[2], lines[5], lines[6], lines[8] }.Select(c => c.GetType()));

                // Wait 800 ms; the loop's two moves twice; move on if the axis is where the loop left it.
                Property(lines[1], "WaitTime").SetValue(800);
                Property(lines[2], "IterationsNumber").SetValue(2);
                Property(lines[3], "Position").SetValue(start + 100.0);
                Property(lines[4], "Position").SetValue(start + 300.0);
                Pick(Property(lines[6], "ConditionType"), "Parameter");
                Pick(Property(lines[6], "ParameterNumber"), "ACTUAL_POSITION");
                Pick(Property(lines[6], "Operation"), "==");
                Property(lines[6], "ConditionParameterValue").SetValue(start + 300.0);
                Property(lines[7], "Position").SetValue(start + 600.0);

                // Duplicating the loop's end line without its loop is refused; an edit after that can
                // still be undone, by either duplicate of the menu.
                foreach (var duplicate in new[] { typeof(DuplicateScriptCommandCommand), typeof(DuplicateAfterScriptCommandCommand) })
                {
                    tool.ScriptModel.SelectedCommands = new[] { lines[5] };
                    CommandRepository.Instance.GetCommand(duplicate).Execute(tool);
                    Assert.Equal(9, lines.Count);
                    Property(lines[7], "Position").SetValue(start);
                    tool.ScriptModel.UndoRedoManager.Undo(tool);
                    Assert.Equal(start + 600.0, Property(lines[7], "Position").GetValue());
                }
                tool.ScriptModel.SelectedCommands = new object[0];

                int moves = 0, resets = 0;
                tool.ScriptModel.CurrentCommandChangedEvent += delegate { if (tool.ScriptModel.CurrentCommand?.ID == "MoveAbsoluteCommand") moves++; };
                tool.RuntimeModel.ResetCompletedEvent += delegate { Interlocked.Increment(ref resets); };
                var watch = Stopwatch.StartNew();
                ribbon.RunScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.RuntimeModel.RunningState == GmasScriptRunningState.Stop && resets > 0, TimeSpan.FromSeconds(20)));
                Assert.True(watch.ElapsedMilliseconds >= 800);
                Assert.Equal(5, moves);
                Assert.Equal(start + 600.0, Position(comm, drive));

                // Not there: the condition jumps past its move.
                Property(lines[6], "ConditionParameterValue").SetValue(start + 100.0);
                resets = 0;
                ribbon.RunScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.RuntimeModel.RunningState == GmasScriptRunningState.Stop && resets > 0, TimeSpan.FromSeconds(20)));
                Assert.Equal(start + 300.0, Position(comm, drive));

                // A wait on a bit above the low byte: the axis at 0x100, and'ed with 0x100.
                put("MoveAbsoluteCommand", null);
                put("WaitParameterCommand", null);
                Property(lines[9], "Position").SetValue(256.0);
                Pick(Property(lines[10], "ParameterNumber"), "ACTUAL_POSITION");
                Pick(Property(lines[10], "Operation"), "and");
                Property(lines[10], "WaitedValue").SetValue(256.0);
                Property(lines[10], "Timeout").SetValue(1000);
                resets = 0;
                ribbon.RunScriptCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => GmasScriptRuntimeModel.IsStoppedState(tool.RuntimeModel.RunningState) && resets > 0, TimeSpan.FromSeconds(20)));
                Assert.Equal(GmasScriptRunningState.Stop, tool.RuntimeModel.RunningState);
            }
            finally
            {
                thread.Stop();
                drive?.Axis?.PowerOff(BufferMode.MC_ABORTING_MODE);
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void AScriptOfThePreviousFileFormWithAWaitAndAJumpLoads()
        {
            Definitions.Load();
            string folder = StandInController.Folder("script-old");
            try
            {
                StandInController.Open(folder);
                GMASNetworkTargetModel drive;
                var tool = Tool(StandInController.Add(folder, out drive));
                string path = Path.Combine(folder, "Old.gsm");
                File.WriteAllText(path,
                    "<Script>" +
                    "<Jump line=\"1\"><Name>Jump1</Name><Enable>1</Enable><LabelKey>Skip</LabelKey></Jump>" +
                    "<Wait_Time line=\"2\"><Name>Wait1</Name><TimeWait>250</TimeWait><Enable>1</Enable></Wait_Time>" +
                    "<Label line=\"3\"><Name>Skip</Name></Label>" +
                    "<Wait_OpMode line=\"4\"><Name>Wait2</Name><TimeWait>700</TimeWait><Logic>1</Logic><Infinit>1</Infinit><Enable>1</Enable><OperationalMode>PROFILE_POSITION</OperationalMode>" +
                    "<ConnectionInfo><AxisName>" + drive.Name + "</AxisName><AxisType>SingleAxis</AxisType></ConnectionInfo></Wait_OpMode>" +
                    "</Script>");

                var lines = LoadScript.CreateScriptFromPath(tool, path).CommandList;
                Assert.Equal(4, lines.Count);
                var jump = Assert.IsType<JumpCommand>(lines[0]);
                Assert.Equal(new[] { "WaitTimeCommand", "Wait Time" }, new[] { lines[1].ID, lines[1].Name });
                Assert.Equal(250, Property(lines[1], "WaitTime").GetValue());
                Assert.Same(jump.LabelCommand, lines[2]);
                Assert.Equal(new object[] { "WaitOpModeCommand", true }, new[] { lines[3].ID, Property(lines[3], "Infinite").GetValue() });
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>The script manager on the controller, with its axes, as its view sets it up.</summary>
        private static GmasScriptManagerToolModel Tool(MaestroTargetModel controller)
        {
            var tool = (GmasScriptManagerToolModel)ToolModelFactory.Instance.GetToolModel("GmasScriptManagerToolModel");
            tool.SelectedTarget = controller;
            var axes = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroChildren(controller.Name, ref axes);
            tool.UpdateAxisTargets(axes);
            tool.Visible = true;
            return tool;
        }

        private static IPropItem Property(ScriptCommand command, string name)
        {
            return command.PropertyList.Single(p => p.Name == name);
        }

        /// <summary>The choice of a list property that the grid shows under the name.</summary>
        private static void Pick(IPropItem property, string shown)
        {
            property.SetValue(property.ValuesList.Single(i => i.DisplayName == shown));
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
