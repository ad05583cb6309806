using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DriveStandIn;
using SyreLio.Core.Base;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ECAMTableEditor.ViewModel;
using SyreLio.ECAMTableEditor.ViewModel.Commands;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.View.Model.TableEditor;
using SyreLio.View.Tools.ViewModel;
using Xunit;

namespace SyreLio.Tests.CamTables
{
    public class ECAMTableEditorTests
    {
        [Fact]
        public void RowsAddedAndInsertedInTheEditorAreSavedAndLoadedBack()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "ecam-editor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var target = new MaestroTargetModel("Maestro01") { TargetType = TargetType.GMAS };
            var tool = EditorOn(target);
            ECAMTableEditorViewModel loaded = null;
            try
            {
                var rows = tool.Model.CurrentSheetModel.SelectedTable.DataModel;

                // Three rows added, then one inserted after the second, as the table's buttons do.
                tool.AddCommand.Execute(null);
                tool.AddCommand.Execute(null);
                tool.AddCommand.Execute(null);
                rows.TableRows[1].SlavePos = 2.5;
                rows.TableRows[2].SlavePos = -4;
                rows.SelectedIndex = 1;
                tool.AddAfterSelctionCommand.Execute(null);
                Assert.Equal(new double[] { 0, 10000, 15000, 20000 }, rows.TableRows.Select(r => r.MasterPos));
                Assert.Equal(new[] { 0, 2.5, 2.5, -4 }, rows.TableRows.Select(r => r.SlavePos));

                string file = Path.Combine(folder, "x.gcx");
                tool.Model.CurrentSheetModel.FilePath = file;
                ((ICommand)ClassFactory.Instance.GetObject("SaveECAM_File")).Execute(tool);
                Assert.True(File.Exists(file));

                // Opened on a second editor as the open command does after its file dialog.
                loaded = EditorOn(target);
                var load = new LoadECAM_File { FilePath = file, UserAction = true };
                load.Execute(loaded);
                Assert.True(load.Result);
                var read = loaded.Model.CurrentSheetModel.Tables[0].DataModel.TableRows;
                Assert.Equal(rows.TableRows.Select(r => r.MasterPos), read.Select(r => r.MasterPos));
                Assert.Equal(rows.TableRows.Select(r => r.SlavePos), read.Select(r => r.SlavePos));

                // Remove all, as its button runs it, empties the table.
                loaded.RemoveAllCommand.Execute(null);
                Assert.Empty(read);
            }
            finally
            {
                tool.Visible = false;
                if (loaded != null) loaded.Visible = false;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The chart layout button of the editor's toolbar (its view model from the definitions,
        /// given the tool model as the toolset gives its slot's), run as the button runs it,
        /// switches the editor's charts between two columns (the editor's start) and one; its icon
        /// follows.
        /// </summary>
        [Fact]
        public void TheToolbarsChartLayoutButtonSwitchesTheChartsBetweenOneAndTwoColumns()
        {
            Definitions.Load();
            var tool = EditorOn(new MaestroTargetModel("Maestro01") { TargetType = TargetType.GMAS });
            try
            {
                var toolbar = (VmToolWithToolbar)ClassFactory.Instance.GetObject("ECAMTableEditorToolbar");
                toolbar.ChangeToolModel(tool);
                var layout = toolbar.ExtraItems.OfType<ChartLayoutToolbarButtonVM>().Single();
                Assert.True(layout.Command.CanExecute(toolbar.ToolModel));
                Assert.Equal(2, tool.RecorderModel.ColumnsCount);
                Assert.Equal("Resources\\double_screen1.png", layout.IconPath);

                layout.Command.Execute(toolbar.ToolModel);
                Assert.Equal(1, tool.RecorderModel.ColumnsCount);
                Assert.Equal("Resources\\double_screen2.png", layout.IconPath);

                layout.Command.Execute(toolbar.ToolModel);
                Assert.Equal(2, tool.RecorderModel.ColumnsCount);
            }
            finally
            {
                tool.Visible = false;
            }
        }

        /// <summary>
        /// A drive's table of the test's own, in its raw view as the view's choice sets it: its
        /// points and settings entered in the view's fields, applied by the Apply button (its
        /// command's worker), then uploaded back by the Upload button on a second editor.
        /// </summary>
        [Fact]
        public void ADriveTableAppliedToTheDriveIsUploadedBackEqual()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Cams", listener);
                var tool = EditorOn(drive);
                ECAMTableEditorViewModel back = null;
                try
                {
                    var table = (DriveECAMTableModel)tool.Model.CurrentSheetModel.SelectedTable;
                    var settings = (DriveECAMTableSettings)table.Settings;
                    tool.IsDriveRawDataView = true;
                    table.RawDataModel.MasterGap = 100;
                    tool.AddCommand.Execute(null);
                    tool.AddCommand.Execute(null);
                    tool.AddCommand.Execute(null);
                    double[] slaves = { 0, 250, -125.5, 40 };
                    for (int i = 0; i < slaves.Length; i++)
                        table.RawDataModel.TableRows[i].SlavePos = slaves[i];
                    settings.IsPeriodicalWorkMode = true;
                    settings.InputRatioNumerator = 3;
                    settings.InputRatioDenominator = 2;
                    settings.FirstIndex = 10;
                    settings.StartingPosition = 50;
                    settings.LastGapShortening = 20;
                    settings.IsQuadraticInterpolationType = true;
                    settings.IsIncrementalIndexSearchMode = false;
                    Assert.Equal(13, settings.LastIndex);

                    Apply(tool, table);
                    Assert.Equal("250", StandInDrive.Read(drive, "ET[11]"));

                    tool.Visible = false;
                    back = EditorOn(drive);
                    back.DriveUploadCommand.Execute(null);
                    var read = (DriveECAMTableModel)back.Model.CurrentSheetModel.SelectedTable;
                    var readSettings = (DriveECAMTableSettings)read.Settings;
                    Assert.True(back.IsDriveRawDataView);
                    Assert.Equal(slaves, read.RawDataModel.TableRows.Select(r => r.SlavePos));
                    Assert.Equal(new double[] { 0, 100, 200, 280 }, read.RawDataModel.TableRows.Select(r => r.MasterPos));
                    Assert.Equal(new object[] { true, 3, 2, 10, 13, 50, 20, true, false, 100, true },
                        new object[] { readSettings.IsPeriodicalWorkMode, readSettings.InputRatioNumerator, readSettings.InputRatioDenominator,
                            readSettings.FirstIndex, readSettings.LastIndex, readSettings.StartingPosition, readSettings.LastGapShortening,
                            readSettings.IsQuadraticInterpolationType, readSettings.IsIncrementalIndexSearchMode,
                            read.RawDataModel.MasterGap, read.RawDataModel.IsMasterGapFixed });
                }
                finally
                {
                    tool.Visible = false;
                    if (back != null) back.Visible = false;
                    drive.Disconnect();
                }
            }
        }

        /// <summary>
        /// A last index set below the first in its field is applied as it is (the apply checks only
        /// that the last index is within the drive's table), and the upload refuses it: it hands
        /// "DriveUploadWrongIndexes" to the error service (whose window is WPF: under Mono it fails
        /// there) and reads no point.
        /// </summary>
        [Fact]
        public void ADriveTableWhoseFirstIndexIsPastItsLastIsNotUploaded()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Cams", listener);
                var tool = EditorOn(drive);
                try
                {
                    var table = (DriveECAMTableModel)tool.Model.CurrentSheetModel.SelectedTable;
                    tool.IsDriveRawDataView = true;
                    ((DriveECAMTableSettings)table.Settings).FirstIndex = 20;
                    ((DriveECAMTableSettings)table.Settings).LastIndex = 5;
                    Apply(tool, table);
                    tool.AddCommand.Execute(null);

                    // The button's command runs its method through reflection, which wraps what it throws.
                    var refused = Record.Exception(() => tool.DriveUploadCommand.Execute(null)).InnerException;

                    Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*DriveUpload", refused.StackTrace);
                    Assert.Equal(2, table.RawDataModel.TableRows.Count);
                }
                finally
                {
                    tool.Visible = false;
                    drive.Disconnect();
                }
            }
        }

        /// <summary>The Apply button's command, run until its worker marks the table applied.</summary>
        static void Apply(ECAMTableEditorViewModel tool, ECAMTableModel table)
        {
            Assert.True(tool.DownloadCommand.CanExecute(null));
            tool.DownloadCommand.Execute(null);
            Assert.True(SpinWait.SpinUntil(() => table.IsApplied && !tool.LoadingFlag, TimeSpan.FromSeconds(30)));
        }

        /// <summary>The editor on a target, as the tool view shows it: a new sheet with one table.</summary>
        static ECAMTableEditorViewModel EditorOn(TargetModel target)
        {
            var tool = (ECAMTableEditorViewModel)ToolModelFactory.Instance.GetToolModel("ECAMTableEditorToolModel");
            tool.SelectedTarget = target;
            tool.Visible = true;
            return tool;
        }
    }
}
