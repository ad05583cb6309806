/*
 * Writes an ECAM multi-table model to an Excel workbook with ClosedXML and reads single settings
 * back from its "General" sheet. Save builds a "General" sheet of label/value pairs, then gives
 * each table the whole model and the workbook, and writes the file only once every step has
 * succeeded. The readers find a setting by searching for its label text and taking the cell to its
 * right, so each label written in SerializeGeneral must match the string its reader searches for.
 */
using ClosedXML.Excel;
using Common.Logging;
using SyreLio.Core.Base.Utils;
using SyreLio.ErrorProcessing;
using System;
using System.Linq;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    public partial class ExcelSerializer : SerializerBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ExcelSerializer));

        #region Serialize

        //--------------------------------------------
        public override bool Save(String path, ECAMMultiTablesModel multiTables)
        {
            log.Info(SerializationUtils.GetSaveStringInfo(path));
            // Stays false unless the whole workbook was built and saved, so a null model also
            // yields false with nothing written or logged as an error.
            bool retVal = false;

            if (multiTables != null)
            {
                try
                {
                    //----------------------
                    //Create a new workbook
                    XLWorkbook wb = new XLWorkbook();

                    //Create general data
                    var wsGeneral = CreateAndAddWorksheet(wb, "General");
                    SerializeGeneral(wsGeneral, multiTables);

                    //Create a different table per worksheet
                    foreach (ECAMTableModel t in multiTables.Tables)
                    {
                        // Each table receives both the full model and the workbook, not a prepared
                        // worksheet.
                        SerializeTable(multiTables, t, wb);
                    }

                    //Save the workbook
                    wb.SaveAs(path);
                    retVal = true;
                }
                catch (Exception e)
                {
                    log.Error(String.Format("Error saving file '{0}',\n{1}", path, e.ToString()));
                    // Failures are both logged with the full exception and shown to the user as a
                    // fatal error, then reported to the caller as false.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FatalError, true, "SaveFile", e.Message);
                    retVal = false;
                }
            }

            return retVal;
        }
        #endregion

        #region Get Methods
        //---------------------------------------------
        protected static bool GetViewAllTablePlots(IXLWorksheet wsGeneral)
        {
            // A missing label means the setting is absent and yields false; otherwise the value is
            // read from the cell to its right.
            var source = ClosedXMLUtils.FindCell(wsGeneral, "View-All-Table-Plots");
            bool retBool = false;

            if (source != null)
            {
                source = source.CellRight();
                retBool = source.GetValueAsBool();
            }

            return retBool;
        }
        #endregion

        #region General
        //--------------------------------------------
        /// <summary>
        /// Create a new worksheet and add it to the workbook
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected IXLWorksheet CreateAndAddWorksheet(XLWorkbook wb, String name)
        {
            var wsTable = wb.Worksheets.Add(name);
            return wsTable;
        }
        //--------------------------------------------
        /// <summary>
        /// Serealize general tab
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="model"></param>
        protected virtual void SerializeGeneral(IXLWorksheet ws, ECAMMultiTablesModel model)
        {
            IXLCell source;

            //Cell A1: Title
            source = ClosedXMLUtils.SetCellValue(ws, "A1", "ECAM Table Editor", true);
            source.WorksheetColumn().AdjustToContents();

            //Cell A2 + B2: Version
            source = ClosedXMLUtils.SetCellValue(ws, "A2", "Version", true);
            source = ClosedXMLUtils.GetCell(ws, "B2");
            // The version is stored as the text "1.0" in B2.
            source.SetValue("1.0");

            //Cell A3: Table count
            source = ClosedXMLUtils.SetCellValue(ws, "A3", "Table-Count", true);
            source = ClosedXMLUtils.SetCellValue(ws, "B3", model.Tables.Count, false, false);

            //Cell A4
            source = ClosedXMLUtils.SetCellValue(ws, "A4", "Target Type", true);

            //Cell A5: Table name
            source = ClosedXMLUtils.SetCellValue(ws, "A5", "Active-Table", true);
            // A null SelectedTable throws here, which Save catches and reports as a failed save.
            source = ClosedXMLUtils.SetCellValue(ws, "B5", model.SelectedTable.Name, false, false);
            
            //Cell A6: ViewAllTablePlots
            source = ClosedXMLUtils.SetCellValue(ws, "A6", "View-All-Table-Plots", false, false);
            source.WorksheetColumn().AdjustToContents();
            // The label "View-All-Table-Plots" in A6 is what GetViewAllTablePlots searches for,
            // and "Master-Speed" in A7 is what GetMasterSpeed searches for.
            source = ClosedXMLUtils.SetCellValue(ws, "B6", model.ViewAllTablePlots, false, false);

            //Cell A7: MasterSpeed
            source = ClosedXMLUtils.SetCellValue(ws, "A7", "Master-Speed", false, false);
            source = ClosedXMLUtils.SetCellValue(ws, "B7", model.MasterSpeed, false, false);

        }
        #endregion


        #region Utils

        //---------------------------------------------
        internal void AdjustColumnsWith(int numOfColumns, IXLWorksheet ws)
        {
            // Calls GetCellAddress with column indices starting at 0 and a row argument of 1; for
            // numOfColumns = 3 it passes 0, 1 and 2, and zero or a negative count adjusts nothing.
            for (int col = 0; col < numOfColumns; col++)
            {
                var add = ClosedXMLUtils.GetCellAddress(col, 1);
                var source = ClosedXMLUtils.GetCell(ws, add);
                source.WorksheetColumn().AdjustToContents();
            }
        }
        #endregion

        internal double GetMasterSpeed(IXLWorksheet wsGeneral)
        {
            var source = ClosedXMLUtils.FindCell(wsGeneral, "Master-Speed");
            // Used when the "Master-Speed" label is not found; if found, the cell to its right
            // replaces it.
            Double retVal = 30000d;
            if (source != null)
            {
                source = source.CellRight();
                retVal = source.GetValueAsDouble();
            }
            return retVal;
        }
    }
}
