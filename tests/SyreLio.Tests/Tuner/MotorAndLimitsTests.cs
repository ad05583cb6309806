using DriveStandIn;
using SyreLio.Controller.Command;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The motor data and the motion limits of a drive of the stand-in, entered on the tuner's
    /// pages as their fields do and sent by the tab's Apply, which applies the page the tree
    /// shows. The pages are the tuner's own, as its tool view builds them for the selected drive.
    /// The maximum motor speed is left out: the feedback page takes a new one on the WPF
    /// dispatcher.
    /// </summary>
    public class MotorAndLimitsTests
    {
        static void Apply(TunerToolModel tool)
        {
            CommandRepository.Instance.GetCommand(typeof(ApplyCommand)).Execute(tool);
        }

        [Fact]
        public void MotorDataAndMotionLimitsAppliedFromTheirPagesReachTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Motor", listener);
                drive.CheckCommunicationVersion();
                try
                {
                    var tool = StandInDrive.WithPages(StandInDrive.Tuner(drive));
                    var motor = (MotorSettingsPageVM)tool.PageDictionary["MotorSettings"];
                    tool.CurrentPage = motor;
                    motor.Model.PeakCurrent = 6;
                    motor.Model.ContinuousCurrent = 2.5f;
                    motor.Model.MotorMagneticPitch = 32;
                    motor.Model.PolePairsPerRevolution = 4;
                    Apply(tool);

                    Assert.Equal(6, StandInDrive.ReadNumber(drive, "ZF[2]"));
                    Assert.Equal(2.5, StandInDrive.ReadNumber(drive, "ZF[1]"));
                    Assert.Equal(32, StandInDrive.ReadNumber(drive, "ZF[4]"));
                    Assert.Equal(4, StandInDrive.ReadNumber(drive, "CA[19]"));
                    // The current limits follow the ratings as amplitudes (1.41 times the rms
                    // values), the peak limit up to the drive's maximum current (20 A), the
                    // continuous one up to half of it.
                    Assert.Equal(3.54, StandInDrive.ReadNumber(drive, "CL[1]"), 3);
                    Assert.Equal(8.49, StandInDrive.ReadNumber(drive, "PL[1]"), 3);

                    var limits = (MotionLimitsPageVM)tool.PageDictionary["VelocityAndPositionLimits"];
                    tool.CurrentPage = limits;
                    limits.Model.State = MotionLimitsAndModuloState.MotionLimits;
                    limits.Model.LowPositionCommand = -1000;
                    limits.Model.HighPositionCommand = 1000;
                    limits.Model.MaxVelocityCommand = 50000;
                    limits.Model.StopDeceleration = 100000;
                    Apply(tool);

                    Assert.Equal(-1000, StandInDrive.ReadNumber(drive, "VL[3]"));
                    Assert.Equal(1000, StandInDrive.ReadNumber(drive, "VH[3]"));
                    // With motion limits the modulo range stays a count outside them.
                    Assert.Equal(-1001, StandInDrive.ReadNumber(drive, "XM[1]"));
                    Assert.Equal(1001, StandInDrive.ReadNumber(drive, "XM[2]"));
                    Assert.Equal(50000, StandInDrive.ReadNumber(drive, "VH[2]"));
                    Assert.Equal(100000, StandInDrive.ReadNumber(drive, "SD"));
                }
                finally { drive.Disconnect(); }
            }
        }
    }
}
