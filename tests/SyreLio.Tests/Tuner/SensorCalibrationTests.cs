using DriveStandIn;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.Command.SensorCalibration;
using SyreLio.Tuner.Model;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The sin/cos encoder of a drive of the stand-in calibrated from the tuner's sensor
    /// calibration page. Its view model is built by the tuner's WPF view, so the test makes the page
    /// model as TunerToolVM.InitPages and SensorCalibrationPageVM do, enters the move on the page
    /// and runs the commands of its hold and calibrate buttons.
    /// </summary>
    public class SensorCalibrationTests
    {
        [Fact]
        public void ASinCosEncoderCalibratedFromAMoveGetsItsCorrectionsWrittenToTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Calibrated", listener);
                // The connect worker's version check, which Connect leaves out: the parameters'
                // types come from the personality of the version it reads.
                drive.CheckCommunicationVersion();
                // The ranges of the page's entries come from the settings (the page reads them when
                // it is made).
                var settings = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings;
                double maxDisplacement = settings.MaxDisplacement, maxVelocity = settings.MaxVelocity;
                settings.MaxDisplacement = 10;
                settings.MaxVelocity = 50;
                try
                {
                    var tool = StandInDrive.Tuner(drive);
                    var page = new SensorCalibrationPageModel { SensorCalibrationModel = tool.GenericModel.SensorCalibrationData, GenericModel = tool.GenericModel, ToolModel = tool };
                    // Eight electrical cycles (512 counts each) at 40 a second: the move takes the
                    // 0.2 s that the calibration records (4000 samples of 50 us).
                    page.Displacement = 8;
                    page.Velocity = 40;

                    CommandRepository.Instance.GetCommand(typeof(SensorHoldCommand)).Execute(page);
                    new SensorCalibrationCommand().Execute(page);

                    // The stand-in's encoder reads 2047 + 1500 sin and 2047 + 1500 cos of the
                    // electrical angle: the offsets (CA[11], CA[12]) at mid-scale, the cosine's
                    // gain (CA[13], 32768 for 1) equal and no phase correction (CA[9]), within what
                    // the samples recorded before the move starts take off them (a few counts a
                    // millisecond, more on a busy machine). The profile the calibration moved with is undone.
                    Assert.True(tool.GenericModel.SensorData.IsSucceeded);
                    Assert.Equal(2047.0, StandInDrive.ReadNumber(drive, "CA[11]"), 200.0);
                    Assert.Equal(2047.0, StandInDrive.ReadNumber(drive, "CA[12]"), 200.0);
                    Assert.Equal(32768.0, StandInDrive.ReadNumber(drive, "CA[13]"), 3000.0);
                    Assert.Equal(0.0, StandInDrive.ReadNumber(drive, "CA[9]"), 1000.0);
                    Assert.Equal(5, StandInDrive.ReadNumber(drive, "UM"));
                }
                finally
                {
                    settings.MaxDisplacement = maxDisplacement;
                    settings.MaxVelocity = maxVelocity;
                    drive.Disconnect();
                }
            }
        }
    }
}
