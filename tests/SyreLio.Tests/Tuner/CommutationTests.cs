using System.Collections.Generic;
using DriveStandIn;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.Command.Commutation;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Commutation;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The commutation of a drive of the stand-in found by auto phasing. The page's view model is
    /// built by the tuner's WPF view, so the test makes the page model as CommutationPageVM does
    /// (the tool's generic model and the tool), picks the method its list offers for halls and runs
    /// the commands of its hold and auto phasing buttons.
    /// </summary>
    public class CommutationTests
    {
        static CommutationPageModel Page(SingleAxisTargetModel drive)
        {
            var tool = StandInDrive.Tuner(drive);
            return new CommutationPageModel { GenericModel = tool.GenericModel, ToolModel = tool };
        }

        static int Read(SingleAxisTargetModel drive, string name)
        {
            return (int)StandInDrive.ReadNumber(drive, name);
        }

        /// <summary>Distance from a to b along a cycle of 512 counts, -256 to 255.</summary>
        static int Apart(int a, int b)
        {
            return ((b - a) % 512 + 768) % 512 - 256;
        }

        [Fact]
        public void AutoPhasingWithDigitalHallsWritesTheCommutationFoundToTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Commutated", listener);
                drive.CheckCommunicationVersion();
                try
                {
                    // The displacement the tuner's settings give, in electrical cycles (none are
                    // loaded here): one and a half, taken at the drive's speed (10000 counts/s)
                    // inside the 0.1 s recorded each way.
                    var settings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings;
                    double displacement = settings.Displacement;
                    settings.Displacement = 1.5;
                    var page = Page(drive);
                    settings.Displacement = displacement;
                    page.SelectedAutoPhasingMethod = new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, "Digital Halls");

                    // The hold switches the motor on: auto phasing moves the held axis.
                    CommandRepository.Instance.GetCommand(typeof(HoldCommand)).Execute(page);
                    new AutoPhasingCommand().Execute(page);

                    // The stand-in's halls A, B and C turn on a third of a cycle apart, A where
                    // the field angle starts its cycle: their edges (CA[1]..CA[3]), their order
                    // (CA[4]..CA[6]) and the commutation offset (CA[7], at hall A's edge).
                    Assert.InRange(Apart(0, Read(drive, "CA[1]")), -2, 2);
                    Assert.InRange(Apart(Read(drive, "CA[1]"), Read(drive, "CA[2]")), 169, 173);
                    Assert.InRange(Apart(Read(drive, "CA[2]"), Read(drive, "CA[3]")), 169, 173);
                    Assert.Equal(new[] { 1, 2, 3 }, new[] { Read(drive, "CA[4]"), Read(drive, "CA[5]"), Read(drive, "CA[6]") });
                    Assert.InRange(Apart(Read(drive, "CA[1]"), Read(drive, "CA[7]")), -2, 2);
                }
                finally { drive.Disconnect(); }
            }
        }

        /// <summary>
        /// A drive that is no longer connected is refused before anything is sent: the command
        /// hands "NoSelectedTarget" to the error service (whose window is WPF: under Mono it fails
        /// there, before it opens) and the commutation model is never given the drive.
        /// </summary>
        [Fact]
        public void AutoPhasingOnADisconnectedDriveIsRefused()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Commutated", listener);
                drive.CheckCommunicationVersion();
                var page = Page(drive);
                page.SelectedAutoPhasingMethod = new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, "Digital Halls");
                drive.Disconnect();

                var refused = Record.Exception(() => new AutoPhasingCommand().Execute(page));

                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*AutoPhasingCommand\.Execute", refused.StackTrace);
                Assert.Null(page.CommutationModel.TargetModel);
            }
        }
    }
}
