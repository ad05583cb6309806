using System;
using System.IO;
using System.Linq;
using System.Threading;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF.LoadScriptDialog;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The drive status monitor on a drive of the stand-in in the workspace, connected as the
    /// program's connect does it (Tools/StandInDrive). Its view (Drive/StatusMonitorToolView) is WPF:
    /// the test makes the view's model as the view does and hands it the tool, which the drive
    /// toolset shows and activates. Rows are added by the tab's insert action and filled as the
    /// row's target choice and command field fill them.
    /// </summary>
    public class StatusMonitorTests
    {
        static StatusMonitorGridRow Insert(StatusMonitorToolModel tool, SingleAxisTargetModel drive, string command)
        {
            ((IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(InsertStatusMonitorRowAction))).Execute(tool);
            var row = tool.StatusMonitorGrid.Last();
            row.TargetName = drive.Name;
            row.SingalText = command;
            return row;
        }

        /// <summary>
        /// The monitor's reading brings each row its drive's value, and a value written on the drive
        /// reaches its row.
        /// </summary>
        [Fact]
        public void TheMonitorReadsEachRowsCommandFromItsDrive()
        {
            Run((tool, drive) =>
            {
                string response, error;
                Assert.True(drive.SendCommandCheckErr("AC=1234", out response, out error, 1000));
                string sp = StandInDrive.Read(drive, "SP");
                var acceleration = Insert(tool, drive, "AC");
                var speed = Insert(tool, drive, "SP");

                Assert.True(SpinWait.SpinUntil(() => acceleration.Echo == "1234" && speed.Echo == sp, TimeSpan.FromSeconds(10)));
                Assert.True(drive.SendCommandCheckErr("AC=4321", out response, out error, 1000));
                Assert.True(SpinWait.SpinUntil(() => acceleration.Echo == "4321", TimeSpan.FromSeconds(10)));
            });
        }

        /// <summary>
        /// A command the drive refuses shows the drive's error in its row, and the other rows go on
        /// being read.
        /// </summary>
        [Fact]
        public void ACommandTheDriveRefusesShowsItsErrorAndTheOtherRowsStillRefresh()
        {
            Run((tool, drive) =>
            {
                string response, error;
                Assert.False(drive.SendCommandCheckErr("ZZ", out response, out error, 1000));
                var refused = Insert(tool, drive, "ZZ");
                var acceleration = Insert(tool, drive, "AC");

                Assert.True(SpinWait.SpinUntil(() => refused.Echo == error.Replace('\r', ' ').Replace(';', ' '), TimeSpan.FromSeconds(10)), refused.Echo);
                Assert.True(drive.SendCommandCheckErr("AC=2468", out response, out error, 1000));
                Assert.True(SpinWait.SpinUntil(() => acceleration.Echo == "2468", TimeSpan.FromSeconds(10)));
            });
        }

        /// <summary>
        /// Once the monitor is put away, a data load starting on the drive no longer reaches its rows.
        /// </summary>
        [Fact]
        public void AfterTheMonitorStopsADataLoadOnTheDriveNoLongerReachesItsRows()
        {
            Run((tool, drive) =>
            {
                var acceleration = Insert(tool, drive, "AC");
                Assert.True(SpinWait.SpinUntil(() => !string.IsNullOrEmpty(acceleration.Echo), TimeSpan.FromSeconds(10)));
                tool.Deactivate();
                string shown = acceleration.Echo;
                try
                {
                    drive.DataLoadOn = true;
                    Assert.Equal(shown, acceleration.Echo);
                }
                finally { drive.DataLoadOn = false; }
            });
        }

        /// <summary>
        /// The rows saved and loaded back as the tab's save and load actions do once their file
        /// dialogs (WinForms, modal) give the file, the load's choice (a WPF window) being Replace.
        /// </summary>
        [Fact]
        public void TheRowsAreSavedToAFileAndLoadedBack()
        {
            Run((tool, drive) =>
            {
                Insert(tool, drive, "AC");
                Insert(tool, drive, "SP");
                // The monitor also holds the rows it kept from its last showing on this toolset.
                var rows = tool.StatusMonitorGrid.Where(r => r.TargetName == drive.Name).Select(r => r.Signal).ToList();
                string file = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N") + ".smc");
                try
                {
                    CustomCommandsUtils.SaveStatusMonitorToFile(file, tool);
                    tool.InitData();
                    CustomCommandsUtils.LoadStatusMonitorFile(file, tool, LoadScriptDialogAction.Replace);

                    Assert.Equal(rows, tool.StatusMonitorGrid.Select(r => r.Signal));
                    Assert.All(tool.StatusMonitorGrid, r => Assert.Equal(drive.Name, r.TargetName));
                }
                finally { File.Delete(file); }
            });
        }

        /// <summary>
        /// A file that cannot be written (its folder is gone) fails the save, so the tab's save can
        /// tell the user rather than report nothing.
        /// </summary>
        [Fact]
        public void ASaveThatCannotWriteTheFileFails()
        {
            Run((tool, drive) =>
            {
                Insert(tool, drive, "AC");
                string file = Path.Combine(Path.GetTempPath(), "monitor-" + Guid.NewGuid().ToString("N"), "monitor.smc");
                Assert.ThrowsAny<Exception>(() => CustomCommandsUtils.SaveStatusMonitorToFile(file, tool));
            });
        }

        /// <summary>
        /// A connected drive of the stand-in in the workspace, and the monitor shown and activated on
        /// the drive activity's current toolset.
        /// </summary>
        static void Run(Action<StatusMonitorToolModel, SingleAxisTargetModel> test)
        {
            StandInDrive.InWorkspace((toolset, drives) =>
            {
                var tool = (StatusMonitorToolModel)ToolModelFactory.Instance.GetToolModel("StatusMonitorToolModel");
                var view = new DriveStatusMonitorViewModel { ToolModel = tool };
                tool.Visible = true;
                toolset.ActivateTool(tool);
                try { test(tool, drives[0]); }
                finally { tool.Deactivate(); }
            }, "Monitored");
        }
    }
}
