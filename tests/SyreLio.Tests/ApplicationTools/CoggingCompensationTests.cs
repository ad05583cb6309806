using System;
using System.Globalization;
using System.Linq;
using DriveStandIn;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.CoggingCompensation;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using Xunit;

namespace SyreLio.Tests.ApplicationTools
{
    /// <summary>
    /// The cogging compensation of the application tools, on a drive of the stand-in. Its command
    /// runs the experiment on a worker behind WPF windows (a confirmation on the application's
    /// dispatcher, a modal progress dialog), so the test does what that worker does once both moves
    /// are recorded: the motor data it read (Tcmd2Bits, the drive's WS[22]) and the recordings in
    /// the model, the table calculated, then sent as NT[1..256].
    /// </summary>
    public class CoggingCompensationTests
    {
        const double Tcmd2Bits = 100, Ripple = 0.2;

        /// <summary>
        /// Both moves sweep the field angle bins about three times; the current command holds a
        /// load, a friction that follows the direction and the cogging ripple of the angle.
        /// </summary>
        static void Recorded(double[] angles, double[] currents, bool positive)
        {
            for (int i = 0; i < angles.Length; i++)
            {
                double turn = (i * 0.5) % 512;
                angles[i] = positive ? turn : 511.5 - turn;
                currents[i] = 0.5 + (positive ? 0.3 : -0.3) + Ripple * Math.Sin(2 * Math.PI * angles[i] / 512);
            }
        }

        [Fact]
        public void TheCoggingTableCalculatedFromBothMovesIsDownloadedToTheDrive()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Cogging", listener);
                try
                {
                    var tool = (ApplicationToolsToolModel)ToolModelFactory.Instance.GetToolModel("ApplicationToolsToolModel");
                    var model = tool.CoggingModel;
                    model.TargetModel = drive;
                    model.MotorData = new MotorStruct { Tcmd2Bits = Tcmd2Bits };
                    model.FieldAnglePositiveMoveData = new double[3000];
                    model.CurrentCommandPositiveMoveData = new double[3000];
                    model.FieldAngleNegativeMoveData = new double[3000];
                    model.CurrentCommandNegativeMoveData = new double[3000];
                    Recorded(model.FieldAnglePositiveMoveData, model.CurrentCommandPositiveMoveData, true);
                    Recorded(model.FieldAngleNegativeMoveData, model.CurrentCommandNegativeMoveData, false);

                    Assert.True(model.CalculateCoggingTableData());
                    Assert.True(model.SendNTArray());

                    // Load and friction cancel out; NT[k] is the ripple over bins 2k-2 and 2k-1 (samples at
                    // whole and half angles: their mean is a quarter bin up), in drive units, within 1%.
                    for (int k = 1; k <= 256; k++)
                    {
                        double held = double.Parse(StandInDrive.Read(drive, "NT[" + k + "]"), CultureInfo.InvariantCulture);
                        Assert.Equal(Math.Round(Tcmd2Bits * model.CoggingDisplay[k - 1], 5), held);
                        Assert.Equal(Tcmd2Bits * Ripple * Math.Sin(2 * Math.PI * (2 * k - 1.25) / 512), held, Tcmd2Bits * Ripple / 100);
                    }
                }
                finally { drive.Disconnect(); }
            }
        }

        /// <summary>
        /// Recordings without a sample leave every angle without a point: the calculation stops at
        /// the message "CoggingMissingAngles" (whose window is WPF: under Mono it fails there, before
        /// it opens) and nothing is sent to the drive.
        /// </summary>
        [Fact]
        public void RecordingsWithNoPointsGiveNoTable()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Cogging", listener);
                try
                {
                    var tool = (ApplicationToolsToolModel)ToolModelFactory.Instance.GetToolModel("ApplicationToolsToolModel");
                    var model = tool.CoggingModel;
                    model.TargetModel = drive;
                    model.MotorData = new MotorStruct { Tcmd2Bits = Tcmd2Bits };
                    model.FieldAnglePositiveMoveData = model.CurrentCommandPositiveMoveData = new double[0];
                    model.FieldAngleNegativeMoveData = model.CurrentCommandNegativeMoveData = new double[0];

                    var refused = Record.Exception(() => model.CalculateCoggingTableData());

                    Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*CoggingModel\.CalculateTable", refused.StackTrace);
                    Assert.Null(model.CoggingSmooth);
                    Assert.Equal("0", StandInDrive.Read(drive, "NT[1]"));
                }
                finally { drive.Disconnect(); }
            }
        }

        /// <summary>
        /// A backward move, which the movement's range allows, is the forward move in the other
        /// direction: the page's lowest acceleration and the speed the drive gets (SP) are those
        /// of the same move forward.
        /// </summary>
        [Fact]
        public void ABackwardMoveTakesTheAccelerationAndSpeedOfTheSameMoveForward()
        {
            Definitions.Load();
            var tool = (ApplicationToolsToolModel)ToolModelFactory.Instance.GetToolModel("ApplicationToolsToolModel");
            var page = tool.Pages.OfType<CoggingPageVM>().Single().Model;
            page.MoveTime = 4;
            page.AccDec = 5000;
            page.Movement = 12000;
            double forwardMinAccDec = page.MinAccDec;
            int forwardSpeed = tool.CoggingModel.Velocity;

            page.Movement = -12000;

            Assert.Equal(4000, forwardMinAccDec);
            Assert.Equal(forwardMinAccDec, page.MinAccDec);
            Assert.Equal(forwardSpeed, tool.CoggingModel.Velocity);
        }
    }
}
