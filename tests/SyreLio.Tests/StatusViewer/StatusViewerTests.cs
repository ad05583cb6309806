using System;
using System.Linq;
using System.Threading;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.MaestroStatusViewer.Model;
using SyreLio.MaestroStatusViewer.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.StatusViewer
{
    /// <summary>
    /// The status viewer on a controller of the stand-in with one drive. Showing the tool builds its
    /// rows, then its grid columns, which are WPF (DataGridTextColumn) and can't load under Mono:
    /// the test starts the viewer's worker itself, as showing it would next. The drive's axis
    /// status is read as the controller's bulk reading would, through RefreshLastErrorMessage.
    /// </summary>
    public class StatusViewerTests
    {
        [Fact]
        public void TheWorkerReadsTheAxisStateIntoItsRow()
        {
            Run((tool, controller, drive) =>
            {
                drive.Axis.DownloadSDO(0x22A3, 1, (short)41, 500);
                drive.Axis.DownloadSDO(0x6079, 0, 48500, 500);
                drive.RefreshLastErrorMessage();
                var row = (EtherCATDeviceStatus)tool.StatusCollection.Single();

                tool.StartTask(controller);

                Assert.True(SpinWait.SpinUntil(() => row.Temperature == 41 && row.EcatState != EcatSlaveState.EcatStateNotSet, TimeSpan.FromSeconds(5)));
                Assert.Equal(48.5, row.DCBusVoltage);
                Assert.Equal(EcatSlaveState.EcatStateOper, row.EcatState);
                Assert.Equal(drive.Name, row.DeviceName);
                Assert.Equal(0x40000200u, row.PlcStatus);
                Assert.Equal(AxisState.Disabled, row.AxisStatus);
                Assert.False(row.NetworkDriveStatus.ErrorStatus);
            });
        }

        /// <summary>
        /// The drive reports a fault in its status word: its row, which follows its target, shows
        /// the axis error in place of the state (the error text with its show and reset buttons:
        /// AddPlcStatusColumn switches on NetworkDriveStatus.ErrorStatus).
        /// </summary>
        [Fact]
        public void AnAxisInErrorShowsItsErrorInItsRow()
        {
            Run((tool, controller, drive) =>
            {
                var row = (EtherCATDeviceStatus)tool.StatusCollection.Single();
                drive.Axis.DownloadSDO(0x6041, 0, (ushort)0x0008, 500);
                drive.RefreshLastErrorMessage();

                Assert.Equal((uint)DevicePLCStatus.ERROR_STOP, row.PlcStatus & (uint)DevicePLCStatus.ERROR_STOP);
                Assert.True(row.NetworkDriveStatus.ErrorStatus);
                Assert.True(row.NetworkDriveLastError.IsError);
            });
        }

        /// <summary>
        /// A start typed past the last drive stays in its box (only the set button checks it), so
        /// when the rows are shown again, as a reconnection shows them, none is displayed: the
        /// worker keeps running with no drive to read.
        /// </summary>
        [Fact]
        public void TheWorkerKeepsRunningWithNoDriveDisplayed()
        {
            Run((tool, controller, drive) =>
            {
                tool.StartingDeviceNumber = 2;
                tool.UpdateDisplayedStatusCollection();
                Assert.Empty(tool.StatusCollectionDisplayed);

                tool.StartTask(controller);
                Thread.Sleep(1000);
                Assert.True(tool.IsTaskStarted);
            });
        }

        /// <summary>A connected controller with one drive, and the viewer shown on it.</summary>
        static void Run(Action<MaestroStatusViewerToolModel, MaestroTargetModel, GMASNetworkTargetModel> test)
        {
            Definitions.Load();
            string folder = StandInController.Folder("status");
            MaestroStatusViewerToolModel tool = null;
            try
            {
                GMASNetworkTargetModel drive;
                var controller = StandInController.Add(folder, out drive);
                StandInController.Connect(controller);
                StandInController.ToOperationMode(controller);
                // The in-memory controller lasts the whole run: an earlier test may have left the axis on or faulted.
                drive.Axis.PowerOff(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);
                drive.Axis.Reset();

                tool = (MaestroStatusViewerToolModel)ToolModelFactory.Instance.GetToolModel("MaestroStatusViewerToolModel");
                tool.SelectedTarget = controller;
                var shown = Record.Exception(() => tool.Visible = true);
                if (shown != null)
                    Assert.Contains("DataGridTextColumn", shown.Message);
                test(tool, controller, drive);
            }
            finally
            {
                if (tool != null) tool.StopTask(true);
                StandInController.Clear(folder);
            }
        }
    }
}
