using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Core.Base;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.View.Tools.ViewModel;
using Xunit;

namespace SyreLio.Tests.MoveAndSettle
{
    /// <summary>
    /// A move-and-settle experiment on an axis of the controller stand-in, set up as the tool's view
    /// sets it up and started by the start button of the tool's toolbar. Under Mono three steps are
    /// taken as the program's code takes them: the tests editor builds its property grid through
    /// WindowsBase's PropertyChangedEventManager, which Mono does not implement, so the test's values
    /// are set on the test as the grid's items set them; the start button's command asks a WPF
    /// confirmation after its checks, so the test then does what the command does on OK (its
    /// runtime model and thread, which are not public); recording is off (the tool's recorder setups
    /// come from the installation's presets, and recordings are tested with the recorder).
    /// </summary>
    public class MoveAndSettleTests
    {
        [Fact]
        public void ATestOfItsOwnMovesTheAxisForthAndBackByItsDistanceEachRepetition()
        {
            Definitions.Load();
            // The tool reads its axes' positions on a background worker that runs as long as the
            // program; xUnit's context would wait for it to end, as WPF's does not.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            string folder = StandInController.Folder("move-and-settle");
            try
            {
                // The tool lists the controller's axes from the workspace tree of the current
                // activity: the workspace is open and the activity current, as after the start.
                StandInController.Open(folder);
                var activity = ActivityModelRepository.Instance[typeof(GmasSetupAndMotionActivityModel)];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
                ActionsRepository.Instance.GetIAction(typeof(GmasSetupAndMotionActivitySelectionAction)).Execute();
                GMASNetworkTargetModel axis;
                var controller = StandInController.Add(folder, out axis);
                StandInController.Connect(controller);
                StandInController.ToOperationMode(controller);

                var tool = (MoveAndSettleToolViewModel)ToolModelFactory.Instance.GetToolModel("MoveAndSettleToolModel");
                tool.SelectedTarget = controller;
                // A second such tool (another toolset's) takes the shared experiment commands; the
                // toolbar showing the first gives them back to it, and its start button is enabled.
                ToolModelFactory.Instance.GetToolModel("MoveAndSettleToolModel");
                var toolbar = (VmToolWithToolbar)ClassFactory.Instance.GetObject("MoveAndSettleToolbar");
                toolbar.ChangeToolModel(tool);
                var start = toolbar.ExtraItems.OfType<StartExperimentVmCommand>().Single();
                Assert.True(start.Command.CanExecute(toolbar.ToolModel));
                var settings = (MoveAndSettleExperimentSettingsModel)tool.Model.ExperimentSettings;
                settings.ExperimentPath = folder;
                settings.RecordTests = false;

                // The editor button raises IsEditTestsOpening; the view opens the editor on the
                // tool's tests, with no step selected.
                tool.OpenEditTestCommand.Execute(null);
                Assert.True(tool.IsEditTestsOpening);
                var editor = new EditTestsViewModel(settings.TestModelsList, null, settings);
                var gridStop = Record.Exception(() => editor.AddNewTestModel.Execute(null));
                Assert.Contains("PropertyGridVM", gridStop.InnerException.StackTrace);
                var test = (MoveAndSettleSingleTestModel)Assert.Single(settings.TestModelsList);
                test.RelativePosition = 500;
                test.Repetitions = 2;
                test.TargetTime = 1;
                editor.CloseCommand.Execute(null);
                Assert.True(editor.IsCloseDialog);

                // A step of the axis and the new test, chosen in the step table's lists.
                tool.AddExpStepCommand.Execute(null);
                var step = (MoveAndSettleExpStepModel)Assert.Single(settings.ExperimentSteps);
                step.Target = (TargetModel)tool.AvailableTargets.Single(target => target == axis);
                step.SingleTestModel = (SingleTestModel)tool.TestsWithNoneValue.Single(t => t == test);

                // The stand-in keeps its axes' positions from the tests before.
                double from = axis.Axis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0);
                Assert.True(start.Command.CanExecute(toolbar.ToolModel));
                start.Command.Execute(toolbar.ToolModel);
                var runtime = (ExperimentRuntimeModel)Protected(start.Command, "GetRuntimeModel");
                ((ExperimentThread)Protected(start.Command, "GetThreadInstance")).Start(runtime);
                var process = tool.Model.ExperimentProcess;
                Assert.True(SpinWait.SpinUntil(() => !process.IsThreadRunning && process.ExperimentState == ExperimentState.NotRunning, TimeSpan.FromSeconds(60)));

                // The stand-in's moves end within their profile time, well inside the second.
                var result = (MoveAndSettleExpStepResultModel)Assert.Single(tool.Model.ExperimentData.ExperimentStepsResults);
                Assert.Equal(TestProcessState.Passed, result.TestProcessState);
                Assert.Equal(100, result.PassPercent);
                // Each move starts where the one before left the axis, which ends where it began.
                var moves = File.ReadAllLines(Directory.GetFiles(folder, "*_Raw_*.txt").Single()).Skip(1)
                    .Where(line => line.Length > 0).Select(line => line.Split('\t')).ToList();
                Assert.Equal(new[] { from, from + 500, from, from + 500 }.Select(position => position.ToString()), moves.Select(move => move[4]));
                Assert.Equal(new[] { "500", "-500", "500", "-500" }, moves.Select(move => move[5]));
                Assert.Equal(from, axis.Axis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0));
            }
            finally
            {
                StandInController.Clear(folder);
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        static object Protected(object target, string method)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null);
        }
    }
}
