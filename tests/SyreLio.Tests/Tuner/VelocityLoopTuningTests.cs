using System.Linq;
using DriveStandIn;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Command.VelocityPosition;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The velocity loop tuned on a drive of the stand-in. The tuner's page view models are built by
    /// its WPF view (TunerToolView hands the tool to TunerToolVM.InitPages), so the test makes the
    /// identification and design page models as InitPages does, runs the commands their buttons
    /// run, and hands the design page's parameter changes to the tool as its view model does
    /// (VelocityPositionFiltersBaseVM.Model_ParameterChanged).
    /// </summary>
    public class VelocityLoopTuningTests
    {
        static VelocityPositionDesignModel DesignPage(TunerToolModel tool)
        {
            var design = new VelocityPositionDesignModel { VelPosDesignData = tool.GenericModel.VelPosDesignData, ToolModel = tool };
            design.ParameterChanged += (name, value) => tool.SafelyUpdateParamByFullName(name, value);
            return design;
        }

        [Fact]
        public void AVelocityLoopIdentifiedFromARecordingGetsItsControllerWrittenToTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                drive.CheckCommunicationVersion();
                // The identification records 1024 samples from its start; every 20th cycle makes
                // that about a second, so that the jog starts inside it however loaded the machine is.
                var settings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings;
                int decimation = settings.FastVelocityDesimation;
                settings.FastVelocityDesimation = 20;
                try
                {
                    var tool = StandInDrive.Tuner(drive);
                    var identification = new VelocityPositionIdentificationModel
                    {
                        FastIdData = tool.GenericModel.VelocityIdData,
                        TrackingLimits = tool.GenericModel.VelocityIdData.TrackingLimits,
                        VelPosDesignData = tool.GenericModel.VelPosDesignData,
                        ToolModel = tool,
                        Velocity = 5000
                    };

                    new VelocityLoopFastIdCommand().Execute(identification);

                    // The stand-in's motor turns 1000 counts/s for each unit of current command.
                    var plant = tool.ParamsModel.VelocityPlantIdents.Single();
                    Assert.Equal("Plant 1", plant.Name);
                    Assert.Equal(1000, plant.Data.Gain, 6);

                    var design = DesignPage(tool);
                    new MakeVelocityDesignCommand().Execute(design);
                    double kp = design.VelocityController.Kp, ki = design.VelocityController.Ki;
                    Assert.True(kp > 0 && ki > 0);

                    CommandRepository.Instance.GetCommand(typeof(ApplyAllCommand)).Execute(tool);
                    Assert.Equal(kp, StandInDrive.ReadNumber(drive, "KP[2]"), kp * 1e-5);
                    Assert.Equal(ki, StandInDrive.ReadNumber(drive, "KI[2]"), ki * 1e-5);
                }
                finally
                {
                    settings.FastVelocityDesimation = decimation;
                    drive.Disconnect();
                }
            }
        }

        /// <summary>
        /// With no identified plant nothing is designed: the command hands "SelctedPlants" to the
        /// error service (whose window is WPF: under Mono it fails there, before it opens) and
        /// the controller and the tool's changed parameters stay as they were.
        /// </summary>
        [Fact]
        public void DesigningWithNoIdentifiedPlantChangesNothing()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                try
                {
                    var tool = StandInDrive.Tuner(drive);
                    var design = DesignPage(tool);
                    double kp = design.VelocityController.Kp, ki = design.VelocityController.Ki;

                    var refused = Record.Exception(() => new MakeVelocityDesignCommand().Execute(design));

                    Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*MakeVelocityDesignCommand\.Execute", refused.StackTrace);
                    Assert.Equal(kp, design.VelocityController.Kp);
                    Assert.Equal(ki, design.VelocityController.Ki);
                    Assert.False(tool.ChangedParams.Contains("KP[2]"));
                }
                finally { drive.Disconnect(); }
            }
        }
    }
}
