using System;
using System.IO;
using System.Linq;
using System.Threading;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.GmasScriptManager.Model;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel;
using SyreLio.PathEditor.ViewModel.Commands;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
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
