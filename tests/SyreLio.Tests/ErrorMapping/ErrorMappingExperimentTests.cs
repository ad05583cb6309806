using System;
using System.Linq;
using System.Threading;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Controller.Command;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model.Experiment;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.ErrorMapping.ViewModel.Commands;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.ErrorMapping
{
    /// <summary>
    /// The error mapping experiment on table A of the controller stand-in, started as the ribbon's
    /// Start runs it. The experiment's settings are set as the experiment tab's fields set them; the
    /// table's axes and points as the table's model takes them (no view binds them yet). The tab
    /// that Start reads (SelectedTabUI) is set as the experiment tab would set it: the tool's
    /// first-commit view does not bind its tabs to it, so in the program Start runs a
    /// verification.
    /// </summary>
    public class ErrorMappingExperimentTests
    {
        /// <summary>
        /// Table A along the controller's axis over three points (0, 100 and 200), two runs of
        /// two samples each; <paramref name="test"/> gets the tool, its axis and the run (which
        /// returns once the tool tells the run ended).
        /// </summary>
        static void WithExperiment(Action<ErrorMapingToolViewModel, GMASNetworkTargetModel, Action> test)
        {
            Definitions.Load();
            string folder = StandInController.Folder("error-mapping");
            try
            {
                GMASNetworkTargetModel axis;
                var controller = StandInController.Add(folder, out axis);
                StandInController.Connect(controller);
                var tool = (ErrorMapingToolViewModel)ToolModelFactory.Instance.GetToolModel("ErrorMappingToolModel");
                tool.SelectedTarget = controller;
                var table = (GMASErrorTableModel)tool.Model.EditingModelSelected;
                var x = table.ErrorTableModel[0];
                x.Interval = 100;
                x.StartPosition = 0;
                x.NumberOfPoint = 3;
                table.TargetAxisName = axis.Name;
                ExperimentDataModel experiment = tool.Model.ExperimentModel;
                experiment.NumberOfRuns = 2;
                experiment.SamplesNumber = 2;
                experiment.ErrorCorrectionTableParametersFirst.ErrCorrValueOffset = 10;
                experiment.AxisMotionParams.Velocity = 1000;
                tool.SelectedTabUI = TabEnum.ExperimentTab;
                var ended = new ManualResetEventSlim();
                tool.ExperimentEnded += delegate { ended.Set(); };
                var start = CommandRepository.Instance.GetCommand(typeof(ExperimentVerificationStartCommand));
                test(tool, axis, () =>
                {
                    Assert.True(start.CanExecute(tool));
                    start.Execute(tool);
                    Assert.True(ended.Wait(TimeSpan.FromSeconds(30)));
                });
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        static double[] Corrections(ErrorMapingToolViewModel tool)
        {
            return ((GMASErrorTableModel)tool.Model.EditingModelSelected).Table3Dimension[0][0].Where(cell => !cell.IsZeroPadding).Select(cell => cell.Value).ToArray();
        }

        /// <summary>
        /// The stand-in's drive reads its auxiliary position (PY) as 0, so the error at each point
        /// is minus the axis's position, and the correction the offset less that error.
        /// </summary>
        [Fact]
        public void TheExperimentMovesTheAxisToEachPointAndGivesItTheCorrectionMeasuredThere()
        {
            WithExperiment((tool, axis, run) =>
            {
                ((GMASErrorTableModel)tool.Model.EditingModelSelected).ErrorTableModel[0].TargetAxisName = axis.Name;

                run();

                Assert.Equal(ExperimentStates.Finished, tool.Model.ExperimentModel.ExperimentState);
                Assert.Equal(ExperimentStates.Idle, tool.Model.ExperimentModel.VerificationState);
                Assert.True(tool.RunTimeModel.IsDone);
                Assert.Equal(new double[] { 10, 110, 210 }, Corrections(tool));
                Assert.Equal(200, axis.Axis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0));
            });
        }

        /// <summary>
        /// A table whose dimension moves no axis is refused once the run starts ("MissingAxis",
        /// whose window is WPF: under Mono it fails there, which the run logs): nothing moves and
        /// no point gets a correction.
        /// </summary>
        [Fact]
        public void ATableDimensionWithNoAxisIsRefusedAndNothingIsMeasured()
        {
            WithExperiment((tool, axis, run) =>
            {
                // The stand-in keeps its axes' positions from the tests before.
                double from = axis.Axis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0);

                run();

                Assert.Equal(ExperimentStates.Idle, tool.Model.ExperimentModel.ExperimentState);
                Assert.False(tool.RunTimeModel.IsDone);
                Assert.Equal(new double[] { 0, 0, 0 }, Corrections(tool));
                Assert.Equal(from, axis.Axis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0));
            });
        }
    }
}
