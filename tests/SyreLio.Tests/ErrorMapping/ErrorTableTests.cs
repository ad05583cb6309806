using System;
using System.IO;
using System.Linq;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.ErrorMapping.ViewModel.Commands;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.ErrorMapping
{
    /// <summary>
    /// The error mapping tool's table A, edited as its edit window (033 OpenEditWindow) and its
    /// ribbon (074) do, saved by the command the program runs for the tool's unsaved file when it
    /// closes, and opened on a second tool.
    /// </summary>
    public class ErrorTableTests
    {
        [Fact]
        public void AnEditedTableIsSavedByTheSaveAllCommandAndReadBackEqual()
        {
            Definitions.Load();
            string file = Path.Combine(Path.GetTempPath(), "error-mapping-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var tool = (ErrorMapingToolViewModel)ToolModelFactory.Instance.GetToolModel("ErrorMappingToolModel");
                var table = (GMASErrorTableModel)tool.Model.EditingModelSelected;
                var x = table.ErrorTableModel[0];
                x.Interval = 1;
                x.StartPosition = 0;
                x.NumberOfPoint = 5;
                // A GMAS table is padded with a zero point at each end.
                var all = table.Table3Dimension[0][0];
                Assert.Equal(new double[] { -1, 0, 1, 2, 3, 4, 5 }, all.Headers);

                // The edit window over the points between the padding: values on a line from 1 to 5.
                var inner = new Dimension1();
                for (int i = 1; i < all.Count - 1; i++) { inner.Add(all[i]); inner.Headers.Add(all.Headers[i]); }
                var edit = new EditItemsDimension1VM { ItemsSource = inner, SelectedFromRow = 0, SelectedToRow = 4 };
                edit.Apply(new CellData { Value = 1 }, new CellData { Value = 5 });
                // The ribbon's Add Row: one more point, the others keep their values.
                new TableAddRowCommand().Execute(tool);
                var points = table.Table3Dimension[0][0];
                Assert.Equal(new double[] { -1, 0, 1, 2, 3, 4, 5, 6 }, points.Headers);
                Assert.Equal(new double[] { 0, 1, 2, 3, 4, 5, 0, 0 }, points.Select(p => p.Value));
                Assert.True(tool.IsChanged);

                tool.MappingFilePath = file;
                var saveAll = new ErrorMappingSaveAllFilesCommand();
                saveAll.Execute(tool);
                Assert.False(tool.IsChanged);

                var opened = (ErrorMapingToolViewModel)ToolModelFactory.Instance.GetToolModel("ErrorMappingToolModel");
                opened.OpenMapping(file);
                var read = ((GMASErrorTableModel)opened.Model.EditingModelSelected).Table3Dimension[0][0];
                Assert.Equal(points.Headers, read.Headers);
                Assert.Equal(points.Select(p => p.Value), read.Select(p => p.Value));

                // A file cut short is refused with the error message (whose window is WPF: under
                // Mono it fails there), and the tool keeps its mapping.
                var model = opened.Model;
                File.WriteAllText(file, File.ReadAllText(file).Substring(0, 100));
                var refused = Record.Exception(() => opened.OpenMapping(file));
                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*\n[^\n]*ErrorMapingToolViewModel\.OpenMapping", refused.StackTrace);
                Assert.Same(model, opened.Model);

                // Nothing is unsaved now: saving all writes nothing.
                File.Delete(file);
                saveAll.Execute(tool);
                Assert.False(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// On the tool's table A, the start position (locked with the interval at the start) is
        /// unlocked and locked again in the edit window: both locks hold.
        /// </summary>
        [Fact]
        public void ALockTakenOffAndPutBackKeepsBothLocks()
        {
            Definitions.Load();
            var tool = (ErrorMapingToolViewModel)ToolModelFactory.Instance.GetToolModel("ErrorMappingToolModel");
            var x = ((GMASErrorTableModel)tool.Model.EditingModelSelected).ErrorTableModel[0];
            Assert.True(x.LockedStartPosition && x.LockedInterval);

            x.LockedStartPosition = false;
            x.LockedStartPosition = true;
            Assert.True(x.LockedStartPosition);
            Assert.True(x.LockedInterval);
            Assert.False(x.LockedNumberOfPoints || x.LockedEndPosition);
        }
    }
}
