using System;
using System.IO;
using System.Linq;
using System.Threading;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Main.Model;
using SyreLio.GmasScriptManager.Model;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel;
using SyreLio.PathEditor.ViewModel.Commands;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Action.TargetCreation;
using Xunit;

namespace SyreLio.Tests.PathEditor
{
    /// <summary>
    /// The tool is not made visible: its OnVisibleChanged closes a window (WPF). The save and load
    /// file commands are given the file the view's file dialogs would give them.
    /// </summary>
    public class PathEditorTests
    {
        /// <summary>
        /// A connected controller with one axis, the path editor on it with a new simulation sheet,
        /// and the run command on the tool as its view sets it.
        /// </summary>
        static PathEditorToolViewModel ToolOnTheController(string folder, out GMASNetworkTargetModel drive, out ICommandWithToolModel run)
        {
            var controller = StandInController.Add(folder, out drive);
            StandInController.Connect(controller);
            return ToolOn(controller, folder, out run);
        }

        static PathEditorToolViewModel ToolOn(MaestroTargetModel controller, string folder, out ICommandWithToolModel run)
        {
            var tool = (PathEditorToolViewModel)ToolModelFactory.Instance.GetToolModel("PathEditorToolModel");
            tool.SettingsModel.LoadSavePath = folder;
            tool.SelectedTarget = controller;
            tool.CreateNewSheetComamnd.Execute(TableTypeEnum.PathSimulation);
            run = (ICommandWithToolModel)CommandRepository.Instance.GetCommand("SimulationRunCommand");
            run.ToolModel = tool;
            return tool;
        }

        [Fact]
        public void APathOfThreePointsIsSavedLoadedBackAndRunOnTheController()
        {
            Definitions.Load();
            string folder = StandInController.Folder("path-editor");
            try
            {
                GMASNetworkTargetModel drive;
                ICommandWithToolModel run;
                var tool = ToolOnTheController(folder, out drive, out run);
                double[] points = { 100, 250, 175 };
                foreach (double point in points)
                {
                    tool.AddRowCommand.Execute(null);
                    var row = (PathSimulationTableRowModel)tool.SelectedMaestroTab.TableRows.Last();
                    row.Target = drive;
                    row.SelectedMotionCommand = "MoveAbsoluteCommand";
                    row.Position = point;
                }

                tool.SelectedMaestroTab.FilePath = Path.Combine(folder, "x.psx");
                new SavePathEditorFile().Execute(tool);
                Assert.False(tool.SelectedMaestroTab.IsDirty);
                new LoadPathEditorFile { FilePath = tool.SelectedMaestroTab.FilePath }.Execute(tool);
                var loaded = tool.SelectedMaestroTab.TableRows.Cast<PathSimulationTableRowModel>().ToList();
                Assert.Equal(points, loaded.Select(r => r.Position.Value));
                Assert.All(loaded, r => Assert.Same(drive, r.Target));

                // A sheet takes the controller's cycle time only once its view has loaded it.
                var settings = (PathSimulGeneralSettingsModel)tool.SelectedMaestroTab.Settings;
                settings.UseTargetCycleTime = false;
                settings.CycleTime = 1000;
                Assert.True(run.CanExecute(tool));
                run.Execute(tool);
                var runtime = tool.PathSimulationViewModel.RuntimeModel;
                Assert.True(SpinWait.SpinUntil(() => runtime.IsRunning == IsRunningState.NotRunning, TimeSpan.FromSeconds(30)));
                var positions = tool.SelectedMaestroTab.AxesRecorderTabs[0].ChartData.Position.SignalData.DataCollection.GetYList();
                Assert.Equal(250, positions.Max());
                Assert.Equal(175, positions.Last());
                Assert.Equal(175, runtime.LevelStartPositions[drive.Name]);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// A group of the controller's two drives, made by the workspace's actions as its menu
        /// items run them, moved by a row of the sheet: the positions the view's fields show for
        /// the row's move (its axes', read from its command) are set and applied to the row, and
        /// the sheet is simulated. The simulation needs no connection.
        /// </summary>
        [Fact]
        public void AGroupMovesPositionsAppliedToItsRowAreSimulated()
        {
            Definitions.Load();
            string folder = StandInController.Folder("path-editor");
            try
            {
                GMASNetworkTargetModel drive;
                var controller = StandInController.Add(folder, out drive);
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateTargetGroupAction))).Execute(controller.Name);
                var workspace = MainModel.Instance.Workspace.Targets;
                var group = workspace.OfType<GMASGroupTargetModel>().Single();
                var axes = workspace.OfType<GMASNetworkTargetModel>().Select(axis => axis.Name).ToList();
                foreach (string axis in axes)
                    ((IActionBaseExt<Tuple<string, string, string>>)ActionsRepository.Instance.GetIAction(typeof(CreateGroupChildTargetAction))).Execute(Tuple.Create(controller.Name, group.Name, axis));
                ICommandWithToolModel run;
                var tool = ToolOn(controller, folder, out run);
                var simulation = tool.PathSimulationViewModel;
                tool.AddRowCommand.Execute(null);
                var row = (PathSimulationTableRowModel)tool.SelectedMaestroTab.TableRows.Last();
                row.Target = group;
                row.SelectedMotionCommand = "MoveLinearAbsoluteCommand";

                simulation.InitPositionsByFBCommand.Execute(row);
                Assert.Equal(axes, simulation.Positions.Select(p => p.Name));
                simulation.Positions[0].Value = 300;
                simulation.Positions[1].Value = -150;
                simulation.ApplyPositionArrayCommand.Execute(row);
                Assert.Equal(new double[] { 300, -150 }, row.Positions.Take(2));

                ((PathSimulGeneralSettingsModel)tool.SelectedMaestroTab.Settings).CycleTime = 1000;
                Assert.True(run.CanExecute(tool));
                run.Execute(tool);
                var runtime = simulation.RuntimeModel;
                Assert.True(SpinWait.SpinUntil(() => runtime.IsRunning == IsRunningState.NotRunning, TimeSpan.FromSeconds(30)));
                Assert.Equal(300, runtime.LevelStartPositions[axes[0]]);
                Assert.Equal(-150, runtime.LevelStartPositions[axes[1]]);
                var tabs = tool.SelectedMaestroTab.AxesRecorderTabs;
                Assert.Equal(-150, tabs.Single(t => t.Axis.Name == axes[1]).ChartData.Position.SignalData.DataCollection.GetYList().Last());

                // A third axis joins the group: when the controller is chosen again, the row keeps
                // the group's name but is marked invalid, its axes no longer matching.
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
                string third = workspace.OfType<GMASNetworkTargetModel>().Select(axis => axis.Name).Except(axes).Single();
                ((IActionBaseExt<Tuple<string, string, string>>)ActionsRepository.Instance.GetIAction(typeof(CreateGroupChildTargetAction))).Execute(Tuple.Create(controller.Name, group.Name, third));
                tool.SelectedTarget = null;
                tool.SelectedTarget = controller;
                Assert.True(row.IsInValidTarget);
                Assert.Equal(group.Name, ((InvalidTarget)row.Target).SourceName);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// The command's "NoTableRows_Run" message window is WPF and fails under Mono; the command
        /// catches that, as it catches any failure of a run being built.
        /// </summary>
        [Fact]
        public void AnEmptySheetIsNotRun()
        {
            Definitions.Load();
            string folder = StandInController.Folder("path-editor");
            try
            {
                GMASNetworkTargetModel drive;
                ICommandWithToolModel run;
                var tool = ToolOnTheController(folder, out drive, out run);
                // Deleting the selected row selects the row after it only, as the view's selection
                // then shows; deleting all rows leaves nothing selected and the sheet empty.
                for (int i = 0; i < 3; i++)
                    tool.AddRowCommand.Execute(null);
                var rows = tool.SelectedMaestroTab.TableRows.ToList();
                tool.SelectedRows.Add(rows[1]);
                tool.DeleteRowsCommand.Execute(null);
                Assert.Same(rows[2], Assert.Single(tool.SelectedRows));
                tool.DeleteAllRowsCommand.Execute(null);
                Assert.Empty(tool.SelectedRows);
                bool completed = false;
                tool.PathSimulationViewModel.RunCompletedEvent += delegate { completed = true; };

                Assert.True(run.CanExecute(tool));
                run.Execute(tool);

                var runtime = tool.PathSimulationViewModel.RuntimeModel;
                Assert.Equal(IsRunningState.NotRunning, runtime.IsRunning);
                Assert.Empty(runtime.SimulationLevels);
                Assert.False(completed);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }
    }
}
