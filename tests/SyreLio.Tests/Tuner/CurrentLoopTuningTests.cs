using System.Linq;
using DriveStandIn;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Command.CurrentLoop;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The current loop tuned on a drive of the stand-in. The tuner's page view models are built by
    /// its WPF view (TunerToolView hands the tool to TunerToolVM.InitPages), so the test makes the
    /// identification and design page models as InitPages and the page view models do, runs the
    /// commands their buttons run, and does what CurrentDesignPageVM does when the design is done:
    /// the controller shown on the page, its parameter changes handed to the tool.
    /// </summary>
    public class CurrentLoopTuningTests
    {
        static CurrentIdentificationPageModel IdentificationPage(TunerToolModel tool)
        {
            return new CurrentIdentificationPageModel { CurrentIdData = tool.GenericModel.CurrentIdentData, GenericModel = tool.GenericModel, ToolModel = tool };
        }

        [Fact]
        public void ACurrentLoopIdentifiedFromAStepGetsItsControllerWrittenToTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                // The connect worker's version check, which Connect leaves out: the parameters'
                // types come from the personality of the version it reads.
                drive.CheckCommunicationVersion();
                try
                {
                    var tool = StandInDrive.Tuner(drive);
                    // The continuous current limit, set on the current limits page and applied.
                    tool.SafelyUpdateParamByFullName("CL[1]", 10);
                    CommandRepository.Instance.GetCommand(typeof(ApplyAllCommand)).Execute(tool);
                    var identification = IdentificationPage(tool);
                    identification.MaxCurrentLevel = 50;

                    new CurrentExperimentCommand().Execute(identification);

                    // Each phase the page chooses; the stand-in's active current follows its
                    // command with a lag of 0.5 ms.
                    var plants = tool.ParamsModel.CurrentPlantIdents;
                    Assert.Equal(new[] { "PhaseA 1", "PhaseB 1", "PhaseC 1" }, plants.Select(p => p.Name));
                    Assert.All(plants, p => Assert.Equal(1, p.Data.Gain, 0.01));
                    Assert.All(plants, p => Assert.Equal(0.5e-3, p.Data.TimeConstant, 0.05e-3));

                    var design = new CurrentDesignPageModel { GenericModel = tool.GenericModel, ToolModel = tool };
                    design.ParameterChanged += (name, value) => tool.SafelyUpdateParamByFullName(name, value);
                    tool.GenericModel.CurrentDesignData.MakeDesignDoneEvent += (sender, e) => design.RefreshControllerPresentation();
                    new MakeDesignCommand().Execute(design);
                    double kp = tool.GenericModel.Controller.Kp, ki = tool.GenericModel.Controller.Ki;
                    Assert.True(tool.GenericModel.CurrentDesignData.DesignProcessOK);
                    Assert.True(kp > 0 && ki > 0);

                    CommandRepository.Instance.GetCommand(typeof(ApplyAllCommand)).Execute(tool);
                    Assert.Equal(kp, StandInDrive.ReadNumber(drive, "KP[1]"), kp * 1e-5);
                    Assert.Equal(ki, StandInDrive.ReadNumber(drive, "KI[1]"), ki * 1e-5);
                }
                finally { drive.Disconnect(); }
            }
        }

        /// <summary>
        /// The verification page's sine test at 60 Hz records its three periods: at the drive's
        /// 50 us sample time they take 1000 samples, each one kept (600 would cover 1.8 periods).
        /// </summary>
        [Fact]
        public void ASineTestRecordsThreePeriodsOfItsFrequency()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                drive.CheckCommunicationVersion();
                try
                {
                    var tool = StandInDrive.WithPages(StandInDrive.Tuner(drive));
                    var verification = (CurrentVerificationPageModel)((CurrentVerificationPageVM)tool.PageDictionary["CurrentVerification"]).Model;
                    verification.Frequency = 60;

                    new SineTestCommand().Execute(verification);
                    new StopTestCommand().Execute(verification);

                    var setup = verification.RecorderModel.RecordingSetups[drive];
                    Assert.Equal(1, setup.TimeResolution);
                    Assert.Equal(1000, setup.RecordingLength);
                }
                finally { drive.Disconnect(); }
            }
        }

        /// <summary>
        /// With no continuous current limit on the drive the identification steps the current
        /// command by nothing: the recording excites no frequency, and the plant with no point is
        /// refused as an invalid one: the command hands "CalcPlant" to the error service (whose
        /// window is WPF: under Mono it fails there, before it opens) and no plant is added.
        /// </summary>
        [Fact]
        public void AnIdentificationWithNothingRecordedIsRefused()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                drive.CheckCommunicationVersion();
                try
                {
                    var tool = StandInDrive.Tuner(drive);
                    var identification = IdentificationPage(tool);
                    identification.MaxCurrentLevel = 50;

                    var refused = Record.Exception(() => new CurrentExperimentCommand().Execute(identification));

                    Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*CurrentExperimentCommand\.Execute", refused.StackTrace);
                    Assert.Empty(tool.ParamsModel.CurrentPlantIdents);
                }
                finally { drive.Disconnect(); }
            }
        }

        /// <summary>
        /// The step test's limits on the verification page, as the tool view builds it, follow the
        /// experiment level of the user's settings (which the settings window edits): a continuous
        /// current limit set on the current limits page makes them span twice that level of it.
        /// </summary>
        [Fact]
        public void TheStepLimitsFollowTheExperimentLevelOfTheSettings()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                drive.CheckCommunicationVersion();
                var settings = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.StepResponseTestSettings;
                double level = settings.CurrentExperimentLevel;
                settings.CurrentExperimentLevel = 0.4;
                try
                {
                    var tool = StandInDrive.WithPages(StandInDrive.Tuner(drive));
                    var verification = (CurrentVerificationPageModel)((CurrentVerificationPageVM)tool.PageDictionary["CurrentVerification"]).Model;

                    tool.SafelyUpdateParamByFullName("CL[1]", 10);

                    Assert.Equal(8, verification.StepMaxValue - verification.StepMinValue, 6);
                }
                finally
                {
                    settings.CurrentExperimentLevel = level;
                    drive.Disconnect();
                }
            }
        }
    }
}
