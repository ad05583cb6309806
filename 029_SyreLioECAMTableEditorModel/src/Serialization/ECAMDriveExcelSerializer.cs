/*
 * Reads and writes Drive-type ECAM tables as Excel workbooks through ClosedXML, building on
 * ExcelSerializer. Load checks the "General" sheet for a Drive target type and a table count, and
 * puts a new multi-table model in place of the target's current sheet model. It then fills each
 * table from its own worksheet through LoadTables, LoadTable, LoadTableData and LoadTableRawData.
 * On failure it rolls the target's table list back to the previous current model. For saving it
 * overrides SerializeGeneral, which marks the workbook as Drive, and SerializeTable, which writes
 * each table sheet as a settings block, the main rows, a blank row and then the raw-data rows; the
 * loader finds values by the same label texts, so both sides must keep them identical.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Target.Model;
using ClosedXML.Excel;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Core.UI.DynamicDialog;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    /// <summary>
    /// Drive-specific Excel serializer; loading is done entirely here, while saving supplies only
    /// the General marker and the per-table sheet layout.
    /// </summary>
    public class ECAMDriveExcelSerializer : ExcelSerializer
    {
        #region Fields

        /// <summary>
        /// Hides the base class logger with `new`, so messages from this class carry its own type
        /// name.
        /// </summary>
        private static readonly new ILog log = LogManager.GetLogger(typeof(ECAMDriveExcelSerializer));

        #endregion

        /// <summary>
        /// Returns true only when a Drive workbook with a table count above zero was fully loaded.
        /// Returns false without touching anything when mainModel is null, and false after rollback
        /// or an error message on any other outcome.
        /// </summary>
        public override bool Load(string path, ECAMMainModel mainModel, TargetModel target)
        {
            log.Info(SerializationUtils.GetLoadStringInfo(path, target));

            var success = false;

            if (mainModel != null)
            {
                // Kept so every failure path can put the previous current model back.
                var lastWS = mainModel.CurrentSheetModel;
                // Current model is cleared only when a different file is opened. When the same
                // path is reloaded it stays set, so the block below removes it from the target's
                // list before the reloaded model is added.
                if (mainModel.CurrentSheetModel != null && mainModel.CurrentSheetModel.FilePath != path)
                {
                    mainModel.CurrentSheetModel = null;
                }

                try
                {
                    var wb = new XLWorkbook(path);
                    if (wb != null)
                    {
                        IXLWorksheet ws = null;
                        IXLCell cell = null;

                        // The "General" sheet is required; without it the else branch restores the
                        // previous model and reports an invalid file.
                        wb.TryGetWorksheet("General", out ws);

                        if (ws != null)
                        {
                            cell = ClosedXMLUtils.FindCell(ws, "Target Type");
                            if (cell == null)
                            {
                                throw new NotValidExcelFileException(Resource1.TargetTypeFileNotFoundExceptionText);
                            }

                            cell = cell.CellRight();
                            // Only the value right of the "Target Type" label decides the type,
                            // compared case-insensitively with "Drive", the same text
                            // SerializeGeneral writes.
                            bool isDrive = String.Equals(cell.Value.ToString(), "Drive", StringComparison.InvariantCultureIgnoreCase);
                            if (!isDrive)
                            {
                                mainModel.CurrentSheetModel = lastWS;
                                MessagePanel.ShowErrorMessagePanel(Resource1.ErrorDialogTitle, Resource1.InvalidFileErrorText, System.Windows.Forms.MessageBoxButtons.OK);
                                return false;
                            }

                            cell = ClosedXMLUtils.FindCell(ws, "Table-Count");
                            if (cell == null)
                            {
                                throw new NotValidExcelFileException(Resource1.TableCountFieldNotFoundExceptionText);
                            }

                            cell = cell.CellRight();
                            int tableCount = ClosedXMLUtils.GetValueAsInt(cell);

                            // "Active-Table" is optional; when it is missing an empty name is
                            // passed on to FinishLoad.
                            cell = ClosedXMLUtils.FindCell(ws, "Active-Table");
                            string activeTable = string.Empty;
                            if (cell != null)
                            {
                                cell = cell.CellRight();
                                activeTable = ClosedXMLUtils.GetValueAsString(cell);
                            }

                            var viewAllTablePlots = GetViewAllTablePlots(ws);
                            // A count of zero or less loads nothing and leaves success false, with
                            // no message shown.
                            if (tableCount > 0)
                            {
                                if (mainModel.CurrentSheetModel != null)
                                {
                                    mainModel.DevicesTables[target].Remove(mainModel.CurrentSheetModel);
                                }

                                // From here the new model is current and in the list, so a later
                                // exception is undone by the catch blocks, which remove whatever
                                // current model differs from lastWS.
                                var multiTableModel = new ECAMMultiTablesModel(TableTypes.DriveECAM);
                                mainModel.DevicesTables[target].Add(multiTableModel);
                                mainModel.CurrentSheetModel = multiTableModel;
                                mainModel.CurrentSheetModel.MasterSpeed = GetMasterSpeed(ws);
                                // The tables must be filled before FinishLoad, which receives the
                                // active table name and plot flag read above.
                                LoadTables(tableCount, wb, multiTableModel);
                                FinishLoad(mainModel, path, activeTable, viewAllTablePlots);
                                success = true;
                            }
                        }
                        else // no "General" sheet --> Invalid file
                        {
                            mainModel.CurrentSheetModel = lastWS;
                            SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resource1.ErrorDialogTitle, Resource1.InvalidFileErrorText, System.Windows.Forms.MessageBoxButtons.OK);
                            return false;
                        }
                    }
                }
                catch (NotValidExcelFileException nvf)
                {
                    // Rollback: drop the partly loaded model and re-add lastWS if an earlier step
                    // removed it (same-path reload), then show the exception's message.
                    log.Error(nvf.ToString());
                    if (mainModel.CurrentSheetModel != null && mainModel.CurrentSheetModel != lastWS)
                    {
                        mainModel.DevicesTables[target].Remove(mainModel.CurrentSheetModel);
                        if (lastWS != null && !mainModel.DevicesTables[target].Contains(lastWS))
                        {
                            mainModel.DevicesTables[target].Add(lastWS);
                        }
                    }
                    mainModel.CurrentSheetModel = lastWS; //restore the last model to current
                    SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(Resource1.ErrorDialogTitle, nvf.Message, System.Windows.Forms.MessageBoxButtons.OK);
                }
                catch (IOException io)
                {
                    // File access errors only restore the current model; by then no new model has
                    // been added to the list.
                    log.Error(io.ToString());
                    mainModel.CurrentSheetModel = lastWS;
                    MessagePanel.ShowErrorMessagePanel(Resource1.ErrorDialogTitle, io.Message, System.Windows.Forms.MessageBoxButtons.OK);
                }
                catch (Exception e)
                {
                    // Catch-all with the same rollback as above, but it only logs the path and
                    // exception and shows no message.
                    log.Error(string.Format("Fail to load '{0}'\n{1}", path, e.ToString()));
                    if (mainModel.CurrentSheetModel != null && mainModel.CurrentSheetModel != lastWS)
                    {
                        mainModel.DevicesTables[target].Remove(mainModel.CurrentSheetModel);
                        if (lastWS != null && !mainModel.DevicesTables[target].Contains(lastWS))
                        {
                            mainModel.DevicesTables[target].Add(lastWS);
                        }
                    }
                    mainModel.CurrentSheetModel = lastWS;
                }
            }

            return success;
        }

        protected override void SerializeGeneral(IXLWorksheet ws, ECAMMultiTablesModel model)
        {
            base.SerializeGeneral(ws, model);
            // Load compares the value right of the "Target Type" label against this same "Drive"
            // text.
            ClosedXMLUtils.SetCellValue(ws, "B4", "Drive", false, false);
        }

        /// <summary>
        /// Writes one worksheet per table, named after it. Layout: NAME in row 1, optional
        /// fixed_gap/Number_Data labels, the settings block from row 5, the main row table, a blank
        /// row, then the raw data.
        /// </summary>
        protected override void SerializeTable(ECAMMultiTablesModel multiTables, ECAMTableModel t, XLWorkbook wb)
        {
            var table = t as DriveECAMTableModel;
            var work_sheet = CreateAndAddWorksheet(wb, t.Name);

            // Without Drive settings the fixed_gap and Number_Data lines are skipped, and
            // SerializeTableSettings writes nothing either.
            DriveECAMTableSettings settings = table.Settings as DriveECAMTableSettings;
            ClosedXMLUtils.SetCellValue(work_sheet, "A1", "NAME", true, false);
            ClosedXMLUtils.SetCellValue(work_sheet, "B1", t.Name, true, false);
            if (settings != null)
            {
                // Only the label is written; B2 stays empty, and LoadTable looks the label up but
                // never uses its value.
                ClosedXMLUtils.SetCellValue(work_sheet, "A2", "fixed_gap", true, false);
                ClosedXMLUtils.SetCellValue(work_sheet, "A3", "Number_Data", true, false);
                ClosedXMLUtils.SetCellValue(work_sheet, "B3", table.DataModel.TableRows.Count(), false, false);
            }
            // One-based index written in the "Index" column; LoadTableData ignores this column and
            // reindexes rows through FixRowsIndexCount.
            int number = 1;
            // With Drive settings, the title sits in row 5 and the 20 label rows fill 6 to 25, so
            // the header lands in row 27.
            int line = SerializeTableSettings(t, work_sheet, 5); // start table settings from line 5 in excel

            // "Index" and this column order are what LoadTableData searches for and reads cell by
            // cell to the right.
            List<IXLCell> header = ClosedXMLUtils.AddRow(work_sheet, line++, "Index", "Master Position", "Slave Position", "Curve-Style-Type", "Pitch");
            ClosedXMLUtils.SetBold(header);
            foreach (ECAMTableRowModel tableRow in table.DataModel.TableRows)
            {
                var row = tableRow as DriveECAMTableRowModel;
                if (((row != null) && (row.MasterPos != null)))
                {
                    ClosedXMLUtils.AddRow(work_sheet, line++,
                        number, row.MasterPos.Position, row.SlavePos,
                        /* saving curve style as int, to make it work with settings constraints and ECAMTableRowModel CurveStyle value converter */
                        (int)(row.CurveStyle), row.PhasePitch);
                }
                // Incremented for skipped rows too, so rows lacking a master position leave gaps
                // in the written Index values.
                number++;
            }

            // The extra row leaves a blank line under the main table; LoadTableData stops at the
            // first empty master position, so this blank keeps raw data from being read as table
            // rows.
            SerializeTableRowData(t, work_sheet, line + 1);
        }

        /// <summary>
        /// Writes the "Table-Activation-Settings" title and one label/value row per setting,
        /// starting at the given row. Returns the row after a one-row gap; with no Drive settings
        /// it returns line + 1 and writes nothing.
        /// </summary>
        private int SerializeTableSettings(ECAMTableModel t, IXLWorksheet ws, int line)
        {
            DriveECAMTableModel table = t as DriveECAMTableModel;
            DriveECAMTableSettings settings = t.Settings as DriveECAMTableSettings;
            if (settings != null)
            {
                // Column A of the current row; the title gets its own row above the label/value
                // pairs.
                string cell = ClosedXMLUtils.GetCellAddress(ClosedXMLUtils.ColumnFormat[0], line++);
                ClosedXMLUtils.SetCellValue(ws, cell, "Table-Activation-Settings", true, false);
                // Written for reference only; LoadTable never reads "Data-Resource" back.
                ClosedXMLUtils.AddRow(ws, line++, "Data-Resource", t.Name);
                ClosedXMLUtils.AddRow(ws, line++, "ECAM-Work-Mode", SerializationUtils.GetPeriodicalWorkMode(settings));
                ClosedXMLUtils.AddRow(ws, line++, "Input-Ratio-Numerator", settings.InputRatioNumerator);
                ClosedXMLUtils.AddRow(ws, line++, "Input-Ratio-Denominator", settings.InputRatioDenominator);

                ClosedXMLUtils.AddRow(ws, line++, "Master-Gap-Type", SerializationUtils.GetMasterGap(table));
                ClosedXMLUtils.AddRow(ws, line++, "Master-Gap-Value", SerializationUtils.GetMasterGapValue(table));

                ClosedXMLUtils.AddRow(ws, line++, "Raw-Data-Master-Gap-Type", SerializationUtils.GetRawDataMasterGap(table));
                ClosedXMLUtils.AddRow(ws, line++, "Raw-Data-Master-Gap", SerializationUtils.GetRawDataMasterGapValue(table));

                ClosedXMLUtils.AddRow(ws, line++, "First-ET-Index", settings.FirstIndex);
                ClosedXMLUtils.AddRow(ws, line++, "Last-ET-Index", settings.LastIndex);
                // The label spelling must stay exactly as is: LoadTable looks up "Nuber-Of-Rows"
                // and compares it with the loaded raw point count.
                ClosedXMLUtils.AddRow(ws, line++, "Nuber-Of-Rows", GetNumberOfPoints(table));
                ClosedXMLUtils.AddRow(ws, line++, "Starting-Position", settings.StartingPosition);
                ClosedXMLUtils.AddRow(ws, line++, "Last-Gap-Shortening", settings.LastGapShortening);
                ClosedXMLUtils.AddRow(ws, line++, "Interpolation-Type", SerializationUtils.GetQuadraticInterpolationType(settings));
                ClosedXMLUtils.AddRow(ws, line++, "Index-Search-Mode", SerializationUtils.GetIncrementalIndexSearchMode(settings));
                ClosedXMLUtils.AddRow(ws, line++, "Max-Velocity", settings.MaxVelocity);
                ClosedXMLUtils.AddRow(ws, line++, "Max-Acc", settings.MaxAcceleration);
                ClosedXMLUtils.AddRow(ws, line++, "Max-Jerk", settings.MaxJerk);
                ClosedXMLUtils.AddRow(ws, line++, "Table-View", SerializationUtils.GetTableView(table));
                // The last label is made bold in addition to its row being written.
                List<IXLCell> cells = ClosedXMLUtils.AddRow(ws, line++, "Show-Upper-Limits", settings.ShowUpperLimits);
                cells[0].Style.Font.SetBold(true);
            }

            // Example: starting at 5 the loop leaves line at 26, so 27 is returned and row 26
            // stays blank.
            return line + 1;
        }

        /// <summary>
        /// Raw-data point count, or 0 when the table is not a Drive table or has no raw data model;
        /// used both when saving and for the mismatch check on load.
        /// </summary>
        private int GetNumberOfPoints(DriveECAMTableModel table)
        {
            int numPoint = 0;
            
            if (table != null && table.RawDataModel != null)
            {
                numPoint = table.RawDataModel.NumberOfPoints;
            }

            return numPoint;
        }

        /// <summary>
        /// Writes the "Master Position"/"Slave Position" header at the given row and one row per
        /// raw data point below it. LoadTableRawData reads this block back.
        /// </summary>
        private void SerializeTableRowData(ECAMTableModel t, IXLWorksheet ws, int line)
        {
            DriveECAMTableModel table = t as DriveECAMTableModel;
            ClosedXMLUtils.SetCellValue(ws, ClosedXMLUtils.GetCellAddress(ClosedXMLUtils.ColumnFormat[0], line), "Master Position", true, true);
            ClosedXMLUtils.SetCellValue(ws, ClosedXMLUtils.GetCellAddress(ClosedXMLUtils.ColumnFormat[1], line), "Slave Position", true, true);
            line++;
            foreach (ECAMTableRowModel row in table.RawDataModel.TableRows)
            {
                ClosedXMLUtils.AddRow(ws, line++, row.MasterPos, row.SlavePos);
            }
        }

        /// <summary>
        /// Walks the workbook sheets in order, skipping "General", and loads the nth non-General
        /// sheet into table number n of the multi-table model.
        /// </summary>
        private void LoadTables(int numberOfTables, XLWorkbook wb, ECAMMultiTablesModel multiTableModel)
        {
            int tableNumber = 1;
            DriveECAMTableModel table = null;
            IXLWorksheet ws = null;
            // The bound is numberOfTables + 1 because the "General" sheet takes one position.
            // Example: sheets General, T1, T2 with count 2 give i=1 skipped, i=2 to table 1, i=3
            // to table 2.
            for (int i = 1; i <= (numberOfTables + 1); i++)
            {
                // Stops quietly if the workbook has fewer sheets than the count claims; tables
                // without a sheet keep whatever GetTableByNumber returned.
                if (i > wb.Worksheets.Count)
                {
                    return;
                }

                ws = wb.Worksheet(i);
                if (ws == null)
                {
                    return;
                }

                if (ws.Name == "General")
                {
                    continue;
                }

                table = multiTableModel.GetTableByNumber(tableNumber) as DriveECAMTableModel;
                LoadTable(ws, tableNumber++, table);
            }
        }

        /// <summary>
        /// Fills one Drive table from its sheet. It reads settings by label first, then the main
        /// rows and raw data, then clears undo history, and last compares two stored counts with
        /// what was loaded. The index parameter is not used.
        /// </summary>
        private void LoadTable(IXLWorksheet ws, int i, DriveECAMTableModel table)
        {
            if (ws != null)
            {
                var settings = table.Settings as DriveECAMTableSettings;

                // Thrown as NotValidExcelFileException so Load's matching catch rolls back and
                // shows this message.
                if (settings == null)
                {
                    throw new NotValidExcelFileException(Resource1.DriveTableWithNoSettingsExceptionText);
                }

                var cell = ClosedXMLUtils.GetRightCellByName(ws, "NAME");
                table.Name = ClosedXMLUtils.GetValueAsString(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "fixed_gap");
                cell = ClosedXMLUtils.GetRightCellByName(ws, "ECAM-Work-Mode");
                // Each setting is found by its label and read from the cell to its right, using
                // the labels SerializeTableSettings writes.
                settings.IsPeriodicalWorkMode = SerializationUtils.GetPeriodicalWorkMode(ClosedXMLUtils.GetValueAsString(cell));
                cell = ClosedXMLUtils.GetRightCellByName(ws, "Input-Ratio-Numerator");
                settings.InputRatioNumerator = ClosedXMLUtils.GetValueAsInt(cell);
                cell = ClosedXMLUtils.GetRightCellByName(ws, "Input-Ratio-Denominator");
                settings.InputRatioDenominator = ClosedXMLUtils.GetValueAsInt(cell);

                var dataModel = table.DataModel as DriveECAMTableDataModel;
                if (dataModel != null)
                {
                    cell = ClosedXMLUtils.GetRightCellByName(ws, "Master-Gap-Type");
                    dataModel.IsMasterGapFixed = SerializationUtils.GetMasterGap(ClosedXMLUtils.GetValueAsString(cell));
                    cell = ClosedXMLUtils.GetRightCellByName(ws, "Master-Gap-Value");
                    dataModel.MasterGap = ClosedXMLUtils.GetValueAsInt(cell);
                }


                var rawDataModel = table.RawDataModel;
                if (rawDataModel != null)
                {
                    cell = ClosedXMLUtils.GetRightCellByName(ws, "Raw-Data-Master-Gap-Type");
                    rawDataModel.IsMasterGapFixed = SerializationUtils.GetMasterGap(ClosedXMLUtils.GetValueAsString(cell));
                    cell = ClosedXMLUtils.GetRightCellByName(ws, "Raw-Data-Master-Gap");
                    rawDataModel.MasterGap = ClosedXMLUtils.GetValueAsInt(cell);
                }

                cell = ClosedXMLUtils.GetRightCellByName(ws, "First-ET-Index");
                settings.FirstIndex = ClosedXMLUtils.GetValueAsInt(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Starting-Position");
                settings.StartingPosition = ClosedXMLUtils.GetValueAsInt(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Last-Gap-Shortening");
                settings.LastGapShortening = ClosedXMLUtils.GetValueAsInt(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Interpolation-Type");
                string temp = ClosedXMLUtils.GetValueAsString(cell);
                // Any value other than "Quadratic" (case-insensitive) sets the flag false.
                settings.IsQuadraticInterpolationType = String.Equals(temp, "Quadratic", StringComparison.InvariantCultureIgnoreCase);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Index-Search-Mode");
                temp = ClosedXMLUtils.GetValueAsString(cell);
                settings.IsIncrementalIndexSearchMode = SerializationUtils.GetIncrementalIndexSearchMode(temp);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Max-Velocity");
                settings.MaxVelocity = ClosedXMLUtils.GetValueAsDouble(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Max-Acc");
                settings.MaxAcceleration = ClosedXMLUtils.GetValueAsDouble(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Max-Jerk");
                settings.MaxJerk = ClosedXMLUtils.GetValueAsDouble(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Show-Upper-Limits");
                settings.ShowUpperLimits = ClosedXMLUtils.GetValueAsBool(cell);

                cell = ClosedXMLUtils.GetRightCellByName(ws, "Table-View");
                string view = ClosedXMLUtils.GetValueAsString(cell);
                bool designMode = SerializationUtils.IsDesignMode(view);
                // The stored view is design or raw data; raw-data view is the opposite of design
                // mode.
                table.IsRawDataView = !designMode;

                // LoadTableData returns the cell where its row loop stopped, and that cell is the
                // starting point for the raw-data header search.
                cell = LoadTableData(ws, table);
                LoadTableRawData(ws, table, cell);

                // Reindexes rows and clears the undo stack so the load itself cannot be undone.
                if ((table != null) && (table.DataModel != null))
                {
                    table.DataModel.FixRowsIndexCount();
                    if (table.DataModel.UndoModel != null)
                    {
                        table.DataModel.UndoModel.ClearUndoStack();
                    }
                }

                // Optional check: "Last-ET-Index" is not assigned from the file but compared with
                // settings.LastIndex as it stands after loading. A mismatch only warns, and
                // loading continues.
                cell = ClosedXMLUtils.GetRightCellByName(ws, "Last-ET-Index");
                if (cell != null)
                {
                    var lastET = ClosedXMLUtils.GetValueAsInt(cell);
                    if (lastET != settings.LastIndex)
                    {
                        MessagePanel.ShowWarningMessagePanel(Resource1.WarningDialogTitle, Properties.Resource1.MismatchWarningText, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }

                // Same warning when the stored row count differs from the raw points actually
                // loaded.
                cell = ClosedXMLUtils.GetRightCellByName(ws, "Nuber-Of-Rows");
                if (cell != null)
                {
                    var numOfRows = ClosedXMLUtils.GetValueAsInt(cell);
                    if (numOfRows != GetNumberOfPoints(table))
                    {
                        MessagePanel.ShowWarningMessagePanel(Resource1.WarningDialogTitle, Properties.Resource1.MismatchWarningText, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the main rows under the "Index" header into tab-separated strings and hands them
        /// to AddRowsWithDataFromFile. Returns the Index-column cell where reading stopped, or null
        /// if there is no "Index" header.
        /// </summary>
        private IXLCell LoadTableData(IXLWorksheet ws, DriveECAMTableModel table)
        {
            IXLCell cell = ClosedXMLUtils.FindCell(ws, "Index");
            if (cell != null)
            {
                int i = 0;
                List<string> rows = new List<string>();

                cell = cell.CellBelow();

                // Ends at the first row whose master position is empty or not a number, such as
                // the blank line SerializeTable leaves before the raw data.
                while (true)
                {
                    var row = GetRow(table, i) as DriveECAMTableRowModel;
                    if (row == null)
                    {
                        row = new DriveECAMTableRowModel(table.DataModel.UndoModel);
                    }
                    // Ignore is set back to false only after a line is parsed, so the row fetched
                    // for the line that ends the loop keeps Ignore set.
                    row.Ignore = true;

                    IXLCell masPosCell = cell.CellRight();
                    double masterPos = ClosedXMLUtils.GetValueAsDouble(masPosCell);
                    // TryGetValue overwrites the value from GetValueAsDouble; a non-numeric cell
                    // ends the loop just like an empty one.
                    if (masPosCell.IsEmpty() || !masPosCell.TryGetValue<double>(out masterPos))
                    {
                        break;
                    }

                    masPosCell = masPosCell.CellRight();
                    double slavePos = ClosedXMLUtils.GetValueAsDouble(masPosCell);

                    masPosCell = masPosCell.CellRight();
                    int curvStyle = ClosedXMLUtils.GetValueAsInt(masPosCell);

                    masPosCell = masPosCell.CellRight();
                    uint pitch = ClosedXMLUtils.GetValueAsUInt(masPosCell);

                    // Fields after a leading tab: master, slave, curve style, two zeros, pitch.
                    // Example: 10, 5, style 2, pitch 3 give "\t10\t5\t2\t0\t0\t3". Numbers use the
                    // current culture's ToString format.
                    rows.Add(string.Format("\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
                        masterPos.ToString(),
                        slavePos.ToString(),
                        curvStyle.ToString(),
                        0, 0,
                        pitch));
                    i++;
                    cell = cell.CellBelow();
                    row.Ignore = false;
                }

                if ((table != null) && (table.DataModel != null))
                {
                    var dataModel = table.DataModel as DriveECAMTableDataModel;
                    if (dataModel != null)
                    {
                        dataModel.AddRowsWithDataFromFile(rows.ToArray());
                        dataModel.FixRowsIndexCount();
                    }
                }
            }

            // Points below the main table, so the raw-data search can start past the main header,
            // which also contains "Master Position".
            return cell;
        }

        /// <summary>
        /// Reads the two-column raw data under the "Master Position" header found from the given
        /// cell. If no header is found, the raw data model is left as it was.
        /// </summary>
        private void LoadTableRawData(IXLWorksheet ws, DriveECAMTableModel table, IXLCell cell)
        {
            cell = ClosedXMLUtils.FindCell(ws, "Master Position", cell);
            if (cell == null)
            {
                return;
            }

            // Existing raw rows are discarded before reading; UpdateNumberOfPoints below
            // re-creates them.
            table.RawDataModel.TableRows.Clear();
            int i = 0;

            cell = cell.CellBelow();
            List<Tuple<double, double>> temp = new List<Tuple<double, double>>();

            // Stops at the first empty master position cell; values are read as doubles, slave
            // from the column to the right.
            while (cell != null && !cell.IsEmpty())
            {
                double val1 = ClosedXMLUtils.GetValueAsDouble(cell);

                double val2 = ClosedXMLUtils.GetValueAsDouble(cell.CellRight());

                temp.Add(new Tuple<double, double>(val1, val2));
                i++;

                cell = cell.CellBelow();
            }

            // Point count is set before rows are assigned; TableRows must then hold at least
            // temp.Count rows, or the indexing below throws and Load's catch-all rolls back.
            table.RawDataModel.UpdateNumberOfPoints(temp.Count, table.Settings);

            for (int j = 0; j < temp.Count; j++)
            {
                table.RawDataModel.TableRows[j].MasterPos = temp[j].Item1;
                table.RawDataModel.TableRows[j].SlavePos = temp[j].Item2;
            }

            // Cleared so the raw-data load cannot be undone.
            if ((table.RawDataModel != null) && (table.RawDataModel.UndoModel != null))
            {
                table.RawDataModel.UndoModel.ClearUndoStack();
            }
        }
    }
}
