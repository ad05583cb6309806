using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Serialization;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using Xunit;

namespace SyreLio.Tests.CamTables
{
    public class CamTableFileTests
    {
        [Fact]
        public void GcxTableIsLoadedBackAndWrittenAsCamFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cam-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var sheet = new ECAMMultiTablesModel(TableTypes.GmasECAM);
                var table = sheet.Tables[0];
                table.DataModel.AddRowsWithData(table.Settings, new[] { "\t0\t0\t0", "\t16\t2.5\t1", "\t32\t-4.25\t0" }, -1, true);
                string gcx = Path.Combine(folder, "Cams.gcx");
                Assert.True(new GMAS_MultiTableXML_Serializer().Save(gcx, sheet));

                var model = Opened(gcx, folder);

                var loaded = model.CurrentSheetModel.Tables[0];
                Assert.Equal(table.Name, loaded.Name);
                var rows = loaded.DataModel.TableRows;
                Assert.Equal(3, rows.Count);
                var row = (GMASECAMTableRowModel)rows[1];
                Assert.Equal(16.0, row.MasterPos.Position);
                Assert.Equal(2.5, row.SlavePos);
                Assert.Equal(1, (int)row.CurveStyle);
                Assert.Equal(-4.25, ((GMASECAMTableRowModel)rows[2]).SlavePos);

                string cam = Path.Combine(folder, "Table.cam");
                Assert.True(new ECAM_TableSerialiser().Save(cam, loaded));
                string text = File.ReadAllText(cam);
                Assert.Contains("ECAM num of pts\t3\n", text);
                Assert.Contains("ECAM data start\n\t0.000000\t0.000000\n\t16.000000\t2.500000\t1\n\t32.000000\t-4.250000\t0\nECAM data end\n", text);

                // The .cam file opens back with its three points, and the load reports success.
                rows = Opened(cam, folder).CurrentSheetModel.Tables[0].DataModel.TableRows;
                Assert.Equal(new double[] { 0, 16, 32 }, rows.Select(r => r.MasterPos));
                Assert.Equal(new double[] { 0, 2.5, -4.25 }, rows.Select(r => r.SlavePos));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A .gcx saved and opened where the decimal separator is a comma keeps its fractional
        /// points and master speed.
        /// </summary>
        [Fact]
        public void GcxTableSavedUnderACommaDecimalCultureIsLoadedBackEqual()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cam-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                var sheet = new ECAMMultiTablesModel(TableTypes.GmasECAM);
                var table = sheet.Tables[0];
                table.DataModel.AddRowsWithData(table.Settings, new[] { "\t0\t0\t0", "\t16\t0\t1", "\t32\t0\t0" }, -1, true);
                table.DataModel.TableRows[1].SlavePos = 2.5;
                table.DataModel.TableRows[2].SlavePos = -4.25;
                sheet.MasterSpeed = 1.5;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                string gcx = Path.Combine(folder, "Cams.gcx");
                Assert.True(new GMAS_MultiTableXML_Serializer().Save(gcx, sheet));

                var model = Opened(gcx, folder);

                var rows = model.CurrentSheetModel.Tables[0].DataModel.TableRows;
                Assert.Equal(new[] { 0, 2.5, -4.25 }, rows.Select(r => r.SlavePos));
                Assert.Equal(1, (int)((GMASECAMTableRowModel)rows[1]).CurveStyle);
                Assert.Equal(1.5, model.CurrentSheetModel.MasterSpeed);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A GMAS sheet saved as an Excel workbook is loaded back and the load reports success, as
        /// the open command and the cam file generation check it.
        /// </summary>
        [Fact]
        public void XlsxTableIsLoadedBackAndTheLoadReportsSuccess()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cam-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var sheet = new ECAMMultiTablesModel(TableTypes.GmasECAM);
                var table = sheet.Tables[0];
                table.DataModel.AddRowsWithData(table.Settings, new[] { "\t0\t0\t0", "\t16\t5\t1", "\t32\t-4\t0" }, -1, true);
                string xlsx = Path.Combine(folder, "Cams.xlsx");
                Assert.True(new ECAMGMASExcelSerializer().Save(xlsx, sheet));

                var model = Opened(xlsx, folder);

                var rows = model.CurrentSheetModel.Tables[0].DataModel.TableRows;
                Assert.Equal(new double[] { 0, 16, 32 }, rows.Select(r => r.MasterPos));
                Assert.Equal(new double[] { 0, 5, -4 }, rows.Select(r => r.SlavePos));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The file opened the way GenerateCamFiles does: the serializer picked by its extension,
        /// into a fresh main model; the load reports success.
        /// </summary>
        static ECAMMainModel Opened(string file, string folder)
        {
            var target = new MaestroTargetModel("Maestro01") { TargetType = TargetType.GMAS };
            var model = new ECAMMainModel(target, folder);
            model.DevicesTables.Add(target, new ObservableCollection<ECAMMultiTablesModel>());
            string error;
            var serializer = SerializationUtils.GetSerializer(file, target, out error);
            serializer.ErrorMethodology = ECAMSerializerErrorMethod.ThrowException;
            Assert.True(serializer.Load(file, model, target));
            return model;
        }
    }
}
