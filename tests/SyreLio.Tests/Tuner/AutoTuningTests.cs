using System;
using System.Linq;
using DriveStandIn;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Enums;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.ViewModel;
using SyreLio.Workspace.Model;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// Auto tuning from the basic tuning tool's page on a drive of the stand-in, its button's
    /// command run with the page's run. The tool's pages are built as its tool view builds them.
    /// The application settings page sets the current operation mode, so the drive's run, loaded
    /// when the drive is selected, leaves out the velocity stages: their identification jogs at the
    /// velocity of the page model a run makes afresh, 0, and identifies nothing. (Set after the
    /// selection, the mode would reach the run only through the pages' config events, which are
    /// joined while the tool is shown, and showing it refreshes its page on the WPF dispatcher.)
    /// The motor page's continuous current, applied by the tab's Apply, gives the current limit
    /// that the current identification steps to.
    /// </summary>
    public class AutoTuningTests
    {
        static AutoTuningPageViewModel Page(SingleAxisTargetModel drive)
        {
            var tool = StandInDrive.WithPages((TunerToolModel)ToolModelFactory.Instance.GetToolModel("SimpleTuningToolModel"));
            ((ApplicationConfigPageVM)tool.PageDictionary["ApplicationSettings"]).Model.OperationModeConfig = OperationModeEnum.Current;
            tool.SelectedTarget = drive;
            var motor = (MotorSettingsPageVM)tool.PageDictionary["MotorSettings"];
            tool.CurrentPage = motor;
            motor.Model.ContinuousCurrent = 7.07f;
            CommandRepository.Instance.GetCommand(typeof(ApplyCommand)).Execute(tool);
            return (AutoTuningPageViewModel)tool.PageDictionary["AutoTuning"];
        }

        /// <summary>Runs <paramref name="test"/> on the auto tuning page of a drive of the stand-in.</summary>
        static void OnThePage(Action<SingleAxisTargetModel, AutoTuningPageViewModel> test)
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Auto", listener);
                drive.CheckCommunicationVersion();
                try { test(drive, Page(drive)); }
                finally
                {
                    if (drive.Connected)
                        drive.Disconnect();
                }
            }
        }

        static StageModel Stage(AutomaticTuningModel run, AutoTuningStageEnum stage)
        {
            return run.StagesList.Single(s => s.Stage == stage);
        }

        [Fact]
        public void AnAutoTuningRunWritesTheCurrentControllerItDesignsToTheDrive()
        {
            OnThePage((drive, page) =>
            {
                var run = page.Model;

                page.AutoTuningCommand.Execute(run);

                Assert.Equal(ProcessStatusEnum.Done, run.AutoTuningStatus);
                Assert.All(run.StagesList.Where(s => s.IsVisible), s => Assert.True(s.Done, s.Stage.ToString()));
                Assert.False(Stage(run, AutoTuningStageEnum.VPIdentification).IsVisible);
                var controller = run.ToolModel.GenericModel.Controller;
                Assert.True(controller.Kp > 0 && controller.Ki > 0);
                Assert.Equal(controller.Kp, StandInDrive.ReadNumber(drive, "KP[1]"), controller.Kp * 1e-5);
                Assert.Equal(controller.Ki, StandInDrive.ReadNumber(drive, "KI[1]"), controller.Ki * 1e-5);
            });
        }

        /// <summary>
        /// The emergency stop, pressed while the current identification ends, aborts the run: the
        /// page's close command stops it before the next stage, so no controller is designed.
        /// </summary>
        [Fact]
        public void TheEmergencyStopAbortsARun()
        {
            OnThePage((drive, page) =>
            {
                var run = page.Model;
                run.ToolModel.GenericModel.StageEnded += (sender, e) =>
                {
                    if (e.CurrentStage == AutoTuningStageEnum.CurrentIdentification)
                        EmergencyStopEventData.Publish();
                };

                page.AutoTuningCommand.Execute(run);

                Assert.Equal(ProcessStatusEnum.Closing, run.AutoTuningStatus);
                Assert.True(Stage(run, AutoTuningStageEnum.CurrentIdentification).Done);
                Assert.False(Stage(run, AutoTuningStageEnum.CurrentDesign).Done);
                Assert.False(Stage(run, AutoTuningStageEnum.Commutation).Done);
                Assert.Equal(0, StandInDrive.ReadNumber(drive, "KP[1]"));
            });
        }

        /// <summary>
        /// A drive that is no longer connected is refused before any stage runs: the command hands
        /// "NoSelectedTarget" to the error service (whose window is WPF: under Mono it fails there,
        /// before it opens) and the run never starts.
        /// </summary>
        [Fact]
        public void AutoTuningOnADisconnectedDriveIsRefused()
        {
            OnThePage((drive, page) =>
            {
                drive.Disconnect();

                var refused = Record.Exception(() => page.AutoTuningCommand.Execute(page.Model));

                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*AutomaticTuningCommand\.Execute", refused.StackTrace);
                Assert.Equal(ProcessStatusEnum.Idle, page.Model.AutoTuningStatus);
                Assert.All(page.Model.StagesList, s => Assert.False(s.Done));
            });
        }
    }
}
