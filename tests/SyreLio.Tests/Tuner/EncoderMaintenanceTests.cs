using DriveStandIn;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using SyreLio.Tuner.ViewModel;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The single-turn reset of a serial absolute encoder on a drive of the stand-in, from the
    /// encoder maintenance dialog's button. The feedback page's sensors are made by its WPF view
    /// (CreateSensorVMDictionary) and joined to the page's sensor data by FeedbackPageVM.SensorsVM,
    /// so the test makes an EnDat 2.2 encoder and joins it as that setter does; the dialog's view
    /// model is made as OpenEncoderMaintenanceBehavior makes it on the encoder's button.
    /// </summary>
    public class EncoderMaintenanceTests
    {
        [Fact]
        public void TheSingleTurnResetWritesThePositionEnteredToTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Encoder", listener);
                drive.CheckCommunicationVersion();
                try
                {
                    var tool = StandInDrive.WithPages(StandInDrive.Tuner(drive));
                    var feedback = (FeedbackPageVM)tool.PageDictionary["FeedbackSettings"];
                    var encoder = new SerialAbsoluteEnDat22SensorModel { GenericModel = feedback.Model.SensorGenericModel };
                    var dialog = new EncoderMaintenanceDialogVM { Sensor = encoder, DriveVersion = encoder.DriveVersion };
                    dialog.Position = 1234;

                    dialog.ResetSingleturnCommand.Execute(null);

                    Assert.Equal(1234, StandInDrive.ReadNumber(drive, "TW[18]"));
                }
                finally { drive.Disconnect(); }
            }
        }
    }
}
