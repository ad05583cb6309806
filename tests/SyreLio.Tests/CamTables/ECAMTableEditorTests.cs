using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.ECAMTableEditor.ViewModel;
using SyreLio.ECAMTableEditor.ViewModel.Commands;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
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

        /// <summary>The editor on a controller, as the tool view shows it: a new sheet with one table.</summary>
        static ECAMTableEditorViewModel EditorOn(MaestroTargetModel target)
        {
            var tool = (ECAMTableEditorViewModel)ToolModelFactory.Instance.GetToolModel("ECAMTableEditorToolModel");
            tool.SelectedTarget = target;
            tool.Visible = true;
            return tool;
        }
    }
}
