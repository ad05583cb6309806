using ClosedXML.Excel;
using SyreLio.Core.Base.Utils;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    public partial class ExcelSerializer
    {
        /// <summary>
        /// Writes one table on a worksheet of its own, named after the table. This plain layout
        /// lists each row's index, master and slave position; the drive and GMAS formats write
        /// their own.
        /// </summary>
        protected virtual void SerializeTable(ECAMMultiTablesModel multiTables, ECAMTableModel t, XLWorkbook wb)
        {
            var ws = CreateAndAddWorksheet(wb, t.Name);
            var line = 1;
            ws.AddRow(line++, "Index", "Master Position", "Slave Position").SetBold();
            foreach (var row in t.DataModel.TableRows)
                ws.AddRow(line++, row.Index, row.MasterPos, row.SlavePos);
            AdjustColumnsWith(3, ws);
        }
    }
}
