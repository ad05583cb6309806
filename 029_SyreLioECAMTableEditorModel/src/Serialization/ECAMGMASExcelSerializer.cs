/*
 * Saves an ECAM multi-table model for GMAS targets to an Excel workbook with ClosedXML, and loads
 * it back. Saving overrides two base serializer hooks. The General sheet gets the target tag, the
 * active table and two common-point flags. Each table gets its own sheet with a label/value
 * header, an activation-settings block and a four-column position grid. Loading checks the General
 * sheet, creates a new sheet model on the main model, then walks the table worksheets in workbook
 * order. It finds every value by its label text rather than by a fixed cell, so the labels written
 * and the labels read must match exactly.
 */
using ClosedXML.Excel;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    /// <summary>
    /// Saving goes through the SerializeGeneral and SerializeTable overrides; loading replaces the
    /// base Load and uses private helpers that mirror the layout written here.
    /// </summary>
    public class ECAMGMASExcelSerializer : ExcelSerializer
    {
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(ECAMGMASExcelSerializer));

        /// <summary>
        /// Runs the base General layout first and then writes fixed cells over it: B4 is set to
        /// GMAS, and rows 8 to 10 hold the active table name and the two common-point flags that
        /// Load later finds by label.
        /// </summary>
        protected override void SerializeGeneral(IXLWorksheet ws, ECAMMultiTablesModel model)
        {
            base.SerializeGeneral(ws, model);
            ClosedXMLUtils.SetCellValue(ws, "B4", "GMAS");
            ClosedXMLUtils.SetCellValue(ws, "A8", "Active-Table");
            ClosedXMLUtils.SetCellValue(ws, "B8", SerializationUtils.GetActiveTable(model));
            // l starts at 9 and is post-incremented, so Common-Master-Points lands in row 9 and
            // Common-Table-Points in row 10.
            var l = 9;
            ws.AddRow(l++, "Common-Master-Points", model.CommonMasterPoints);
            ws.AddRow(l++, "Common-Table-Points", model.CommonTablePoints);
        }

        /// <summary>
        /// Adds one worksheet named after the table, with NAME in row 1. From row 2 on, each row
        /// has a label in column A and its value to the right. Then come a blank row, the
        /// activation block, another blank row, the bold title row and one row per data point.
        /// </summary>
        protected override void SerializeTable(ECAMMultiTablesModel multiTables, ECAMTableModel t, XLWorkbook wb)
        {
            ECAMTableModel table = t;
            var ws = CreateAndAddWorksheet(wb, t.Name);
            GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
            ClosedXMLUtils.SetCellValue(ws, "A1", "NAME", true);
            ClosedXMLUtils.SetCellValue(ws, "B1", t.Name, true);
            var l = 2;
            if (settings != null)
            {
                // The fixed_gap flag is written as 1 or 0 from the same IsMasterGapFixed value
                // that Master-Gap-Type writes as text; Load reads only the Master-Gap-Type row.
                ws.AddRow(l++, "fixed_gap", (settings.IsMasterGapFixed) ? 1 : 0);
                ws.AddRow(l++, "Number_Data", table.DataModel.TableRows.Count());

                // The master axis rows are written only when an axis is set, and Load treats the
                // Master-Axis label as optional.
                if (multiTables.MasterAxis != null)
                {
                    ws.AddRow(l++, "Master-Axis", multiTables.MasterAxis.Name);
                    ws.AddRow(l++, "Master-Units", GetUnitsForTarget(multiTables.MasterAxis));
                }

                ws.AddRow(l++, "Curve-Style-Type", SerializationUtils.GetCurveStyleType(settings.IsCurveStyleFixed));
                ws.AddRow(l++, "Curve-Style", settings.CurveStyle.GetEnumDescription(CurveStyle.LinearInterp));
                ws.AddRow(l++, "Master-Gap-Type", (settings.IsMasterGapFixed) ? "Fixed" : "Variable");
                ws.AddRow(l++, "Master-Gap-Value", settings.MasterGapValue);
            }
            // col is the Index column value, starting at 1. It advances for every entry in
            // TableRows, including entries that are not GMAS rows and are skipped, so the Index
            // column can have gaps while the sheet lines stay contiguous.
            var col = 1;
            // Worked layout: with GMAS settings and a master axis, rows 2 to 9 are used and l is
            // 10. Passing 11 leaves row 10 blank, and with a slave axis the activation block fills
            // rows 11 to 27 and returns 29. That puts the title row at 29 and the first data point
            // at 30.
            l = SerializeTableSettings(t, ws, l + 1);
            var titles = ws.AddRow(l++, "Index", "Master Position", "Slave Position", "Curve-Style-Type");
            titles.SetBold();
            foreach (ECAMTableRowModel r in table.DataModel.TableRows)
            {
                var row = r as GMASECAMTableRowModel;
                if (row != null)
                {
                    // The curve style is stored as its integer enum value; the loaders read it
                    // back with GetValueAsInt and cast it.
                    ws.AddRow(l++, col, row.MasterPos.Position, row.SlavePos, (int)row.CurveStyle);
                }
                col++;
            }
            AdjustColumnsWith(4, ws);
        }

        /// <summary>
        /// Writes a bold heading at the given line, then one label/value row per activation
        /// setting, and returns the line after one blank row. Without GMAS settings it only logs
        /// and returns line + 1; called with 3, it returns 4.
        /// </summary>
        private int SerializeTableSettings(ECAMTableModel t, IXLWorksheet ws, int line)
        {
            GMASECAMTableSettings settings = t.Settings as GMASECAMTableSettings;
            if (settings != null)
            {
                // The heading address is built from the first entry of ClosedXMLUtils.ColumnFormat
                // and the current line, and the line then advances past the heading.
                string lineAsString = ClosedXMLUtils.GetCellAddress(ClosedXMLUtils.ColumnFormat[0], line++);
                ClosedXMLUtils.SetCellValue(ws, lineAsString, "Table-Activation-Settings", true);

                ws.AddRow(line++, "Relative-Master-Pts", settings.RelativeMasterPoints);
                ws.AddRow(line++, "Relative-Slave-Pts", settings.RelativeSlavePoints);
                if (settings.SlaveAxis != null)
                {
                    ws.AddRow(line++, "Slave-Axis", settings.SlaveAxis.Name);
                    ws.AddRow(line++, "Slave-Units", GetUnitsForTarget(settings.SlaveAxis));
                }

                ws.AddRow(line++, "Master-Offset", settings.MasterOffset);
                ws.AddRow(line++, "Slave-Offset", settings.SlaveOffset);
                ws.AddRow(line++, "Master-Scaling", (settings.MasterScaling));
                ws.AddRow(line++, "Slave-Scaling", (settings.SlaveScaling));
                ws.AddRow(line++, "Master-Sync-Pos", settings.MasterSyncPosition);
                ws.AddRow(line++, "Master-Value-Source", SerializationUtils.GetMasterValueSource(settings.MasterValueSource));
                ws.AddRow(line++, "Max-Velocity", settings.MaxVelocity);
                ws.AddRow(line++, "Max-Acc", settings.MaxAcceleration);
                ws.AddRow(line++, "Max-Jerk", settings.MaxJerk);
                // AddRow returns the row's cells, and only the first one, the label, is made bold.
                var cells = ws.AddRow(line++, "Show-Upper-Limits", settings.ShowUpperLimits);
                cells.First().Style.Font.SetBold();
                ws.AddRow(line++, "ECAM-Work-Mode", SerializationUtils.GetPeriodicalWorkMode(settings.ECAMWorkMode));
                ws.AddRow(line++, "Use-Auto-Offset", settings.UseAutoOffset);
            }
            else
            {
                log.Error("error in settings model");
            }
            return line + 1;
        }

        /// <summary>
        /// Returns false when mainModel is null, when the General sheet is missing or its target is
        /// not GMAS, or when Table-Count is zero or less. Missing labels and I/O errors are caught
        /// and reported as IO_Error messages rather than thrown to the caller.
        /// </summary>
        public override bool Load(string path, ECAMMainModel mainModel, TargetModel target)
        {
            log.Info(SerializationUtils.GetLoadStringInfo(path, target));

            bool res = false;
            if (mainModel != null)
            {
                // currentTable is captured so that each failure path can put the previous sheet
                // back as current.
                var currentTable = mainModel.CurrentSheetModel;
                // Clearing the current sheet when the path differs means the removal step further
                // down runs only when the same file is reloaded; loading a different file adds a
                // new sheet beside the old one.
                if (mainModel.CurrentSheetModel != null && mainModel.CurrentSheetModel.FilePath != path)
                {
                    mainModel.CurrentSheetModel = null;
                }

                try
                {
                    var workbook = new XLWorkbook(path);
                    if (workbook != null)
                    {
                        IXLWorksheet generalWs = null;
                        IXLCell cell = null;
                        workbook.TryGetWorksheet("General", out generalWs);

                        if (generalWs != null)
                        {
                            // A missing Target Type label throws NotValidExcelFileException, which
                            // the handler below logs before restoring the previous sheet.
                            cell = generalWs.FindCell("Target Type");

                            if (cell == null)
                            {
                                throw new NotValidExcelFileException(Properties.Resource1.TargetTypeFileNotFoundExceptionText);
                            }

                            cell = cell.CellRight();

                            // The comparison is case-insensitive, so a value of gmas is accepted
                            // as well.
                            var isTargetMatch = string.Equals(cell.Value.ToString() , "GMAS" , StringComparison.InvariantCultureIgnoreCase);
                            if (!isTargetMatch)
                            {
                                mainModel.CurrentSheetModel = currentTable;
                                MessagePanel.ShowErrorMessagePanel(Properties.Resource1.ErrorDialogTitle, Properties.Resource1.InvalidFileErrorText, MessageBoxButtons.OK);

                                return false;
                            }

                            cell = generalWs.FindCell("Table-Count");

                            if (cell == null)
                            {
                                throw new NotValidExcelFileException(Properties.Resource1.TableCountFieldNotFoundExceptionText);
                            }

                            cell = cell.CellRight();

                            // Table-Count bounds the worksheet loop in LoadTables; when it is zero
                            // or less nothing is loaded and Load returns false.
                            var numberOfTables = ClosedXMLUtils.GetValueAsInt(cell);

                            // Active-Table is optional: without the label, an empty name is passed
                            // to FinishLoad.
                            cell = generalWs.FindCell("Active-Table");
                            var activeTableName = string.Empty;

                            if (cell != null)
                            {
                                cell = cell.CellRight();
                                activeTableName = ClosedXMLUtils.GetValueAsString(cell);
                            }

                            var viewAllTables = GetViewAllTablePlots(generalWs);

                            if (numberOfTables > 0)
                            {
                                try
                                {
                                    // On a reload of the same file, the old sheet is removed from
                                    // the target's table list before CreateNewSheet makes the
                                    // replacement current.
                                    if (mainModel.CurrentSheetModel != null)
                                    {
                                        mainModel.DevicesTables[target].Remove(mainModel.CurrentSheetModel);
                                    }
                                    mainModel.CreateNewSheet();
                                    if (mainModel.CurrentSheetModel != null)
                                    {
                                        // Events stay blocked while the sheet is filled. The
                                        // finally below unblocks them on every exit, and it runs
                                        // before the outer catch blocks, so it acts on the new
                                        // sheet rather than on the one restored afterwards.
                                        mainModel.CurrentSheetModel.IsBlockEvents = true;
                                        cell = generalWs.GetRightCellByName("Common-Master-Points");
                                        mainModel.CurrentSheetModel.CommonMasterPoints = cell.GetValueAsBool();
                                        cell = generalWs.GetRightCellByName("Common-Table-Points");
                                        mainModel.CurrentSheetModel.CommonTablePoints = cell.GetValueAsBool();
                                    }
                                    mainModel.CurrentSheetModel.MasterSpeed = GetMasterSpeed(generalWs);

                                    // The tables are loaded before FinishLoad, so FinishLoad sees
                                    // them together with the active table name and the view-all
                                    // flag.
                                    LoadTables(numberOfTables, workbook, mainModel.CurrentSheetModel, target);
                                    FinishLoad(mainModel, path, activeTableName , viewAllTables);
                                    res = true;
                                }
                                finally
                                {
                                    mainModel.CurrentSheetModel.IsBlockEvents = false;
                                }
                            }
                        }
                        else
                        {
                            mainModel.CurrentSheetModel = currentTable;
                            MessagePanel.ShowErrorMessagePanel(Properties.Resource1.ErrorDialogTitle, Properties.Resource1.InvalidFileErrorText, MessageBoxButtons.OK);
                            
                            return false;
                        }
                    }
                }
                catch (NotValidExcelFileException ex)
                {
                    log.Error(ex.ToString());
                    mainModel.CurrentSheetModel = currentTable;
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.IO_Error, true , "LoadFile" , ex.Message);
                }
                catch (IOException ex)
                {
                    log.Error(ex.ToString());
                    mainModel.CurrentSheetModel = currentTable;
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.IO_Error, true , "LoadFile" , ex.Message);
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Fail to load '{0}'\n{1}", path, ex.ToString()));
                    // When a failure happens after a new sheet was created, that sheet is removed
                    // from the target's list. The previous sheet is added back if the reload step
                    // had removed it, and then it becomes current again.
                    if (mainModel.CurrentSheetModel != null && mainModel.CurrentSheetModel != currentTable)
                    {
                        mainModel.DevicesTables[target].Remove(mainModel.CurrentSheetModel);
                        if (currentTable != null && !mainModel.DevicesTables[target].Contains(currentTable))
                        {
                            mainModel.DevicesTables[target].Add(currentTable);
                        }
                    }
                    mainModel.CurrentSheetModel = currentTable;
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.IO_Error, true , "LoadFile" , ex.Message);
                }
            }
            // res is set only after a successful load.
            return res;
        }

        /// <summary>
        /// Fills the tables of multiTables from the workbook's non-General sheets, in workbook
        /// order.
        /// </summary>
        private void LoadTables(int numberOfTables, XLWorkbook wb, ECAMMultiTablesModel multiTables , TargetModel targetModel)
        {
            var tableIndex = 1;
            ECAMTableModel targetTable = null;
            IXLWorksheet ws = null;

            // The bound numberOfTables + 1 makes room for the General sheet's position. With
            // General first and two tables, index 1 is skipped, index 2 loads table 1 and index 3
            // loads table 2. The loop stops early if the workbook has fewer sheets.
            for (int index = 1; index <= numberOfTables + 1; index++)
            {
                if (index > wb.Worksheets.Count)
                {
                    break;
                }

                ws = wb.Worksheet(index);

                if (ws == null)
                {
                    break;
                }

                if (ws.Name == "General")
                {
                    continue;
                }

                // tableIndex counts only table sheets, so table N is filled from the N-th
                // non-General sheet.
                targetTable = multiTables.GetTableByNumber(tableIndex);
                LoadTable(ws, tableIndex++, targetTable, multiTables , targetModel);
            }
        }

        /// <summary>
        /// Reads one table sheet: its name, master gap, master axis and activation settings, then
        /// its position data according to the common-point mode, and finally its work mode and auto
        /// offset.
        /// </summary>
        private void LoadTable(IXLWorksheet ws, int p, ECAMTableModel table , ECAMMultiTablesModel multiTables , TargetModel targetModel)
        {
            var settings = table.Settings as GMASECAMTableSettings;

            IXLCell cell = ws.GetRightCellByName("NAME");

            if (cell != null)
            {
                table.Name = cell.GetValueAsString();
            }

            // The master gap fields are assigned here and then again further down through
            // GetMasterGapType and GetValueAsInt. Those later values are the ones kept when the
            // labels are present.
            cell = ws.GetRightCellByName("Master-Gap-Type");
            var masterGap = cell.GetValueAsString();
            settings.IsMasterGapFixed = string.Equals(masterGap, "Fixed", StringComparison.InvariantCultureIgnoreCase);
            cell = ws.GetRightCellByName("Master-Gap-Value");
            settings.MasterGapValue = cell.GetValueAsInt();

            cell = ws.GetRightCellByName("Number_Data");
            var numberOfPoints = cell.GetValueAsInt();

            // MasterAxis belongs to multiTables, so each table sheet that has a Master-Axis row
            // sets it again, and the last such sheet wins.
            cell = ws.GetRightCellByName("Master-Axis");
            if (cell != null)
            {
                string targetName = cell.GetValueAsString();
                multiTables.MasterAxis = GetGmasNetworkChild(targetModel, targetName);
            }

            cell = ws.GetRightCellByName("Master-Units");
            cell = ws.GetRightCellByName("Master-Gap-Type");
            if (cell != null)
            {
                if (settings != null)
                {
                    settings.IsMasterGapFixed = SerializationUtils.GetMasterGapType(cell.Value.ToString());
                }
            }

            cell = ws.GetRightCellByName("Master-Gap-Value");
            if (cell != null)
            {
                if (settings != null)
                {
                    settings.MasterGapValue = cell.GetValueAsInt();
                }
            }
            // Activation settings are read before the positions, so the row data is added to a
            // table whose settings are already in place.
            LoadTableActivation(ws, table, settings , targetModel);
            // With common table points, only the first table reads positions. Later tables read
            // their work-mode settings and return here before the index fix-up below.
            if (multiTables.CommonTablePoints)
            {
                if (multiTables.TableCount == 1)
                {
                    LoadTablePositions(ws, table);
                }
                else
                {
                    cell = ws.GetRightCellByName("ECAM-Work-Mode");
                    settings.ECAMWorkMode = SerializationUtils.GetWorkMode(cell.GetValueAsString());
                    cell = ws.GetRightCellByName("Use-Auto-Offset");
                    settings.UseAutoOffset = cell.GetValueAsBool();
                    return;
                }
            }
            else if (multiTables.CommonMasterPoints)
            {
                // With common master points, each later table takes only slave positions and curve
                // styles into the rows already present at the same indexes.
                if (multiTables.TableCount == 1)
                {
                    LoadTablePositions(ws, table);
                }
                else
                {
                    LoadSlavePosAndCurveStyle(ws, table);
                }
            }
            else
            {
                LoadTablePositions(ws, table);
            }

            // Once the rows are in place, their indexes are renumbered and the undo stack is
            // cleared.
            if (table != null && table.DataModel != null)
            {
                table.DataModel.FixRowsIndexCount();
                if (table.DataModel.UndoModel != null)
                {
                    table.DataModel.UndoModel.ClearUndoStack();
                }
            }
            // Work mode and auto offset are read last here; in the common-table-points branch
            // above, the later tables read them before returning.
            cell = ws.GetRightCellByName("ECAM-Work-Mode");
            var workMode = cell.GetValueAsString();
            settings.ECAMWorkMode = SerializationUtils.GetWorkMode(workMode);
            cell = ws.GetRightCellByName("Use-Auto-Offset");
            settings.UseAutoOffset = cell.GetValueAsBool();
        }

        /// <summary>
        /// Walks down from the cell below the Master Position title until that column hits an empty
        /// cell. For each line it reads three cells and writes the slave position and curve style
        /// into the row with the same 0-based index; the second data line goes to index 1. Indexes
        /// with no GMAS row are skipped, and the sheet's master position is not applied.
        /// </summary>
        private void LoadSlavePosAndCurveStyle(IXLWorksheet ws, ECAMTableModel table)
        {
            var cell = ws.FindCell("Master Position");
            if (cell != null)
            {
                cell = cell.CellBelow();
                var index = 0;
                while (!cell.IsEmpty())
                {
                    var tmpCell = cell;
                    var masterPos = tmpCell.GetValueAsDouble();
                    tmpCell = tmpCell.CellRight();
                    var slavePos = tmpCell.GetValueAsDouble();
                    tmpCell = tmpCell.CellRight();
                    var curveStyle = tmpCell.GetValueAsInt();
                    var tableRow = GetRow(table, index) as GMASECAMTableRowModel;

                    if (tableRow != null)
                    {
                        tableRow.SlavePos = slavePos;
                        tableRow.CurveStyle = (CurveStyle)curveStyle;
                    }
                    cell = cell.CellBelow();
                    index++;
                }
            }
        }

        /// <summary>
        /// Collects every data line below the Master Position title into a tab-separated string
        /// with an empty leading field. For example, 0, 10.5 and 1 become "\t0\t10.5\t1". The
        /// numbers are formatted with the current culture.
        /// </summary>
        private void LoadTablePositions(IXLWorksheet ws, ECAMTableModel table)
        {
            var cell = ws.FindCell("Master Position");
            if (cell != null)
            {
                cell = cell.CellBelow();
                var index = 0;
                List<string> rowsData = new List<string>();

                while (!cell.IsEmpty())
                {
                    var tmpCell = cell;
                    var masterPos = tmpCell.GetValueAsDouble();

                    tmpCell = tmpCell.CellRight();
                    var slavePos = tmpCell.GetValueAsDouble();

                    tmpCell = tmpCell.CellRight();
                    var curveStyle = tmpCell.GetValueAsInt();

                    rowsData.Add(string.Format("\t{0}\t{1}\t{2}" , masterPos.ToString() , slavePos.ToString() , curveStyle.ToString()));

                    cell = cell.CellBelow();
                    index++;
                }
                // The rows are handed to AddRowsWithData in one call after the scan, together with
                // the table's settings.
                table.DataModel.AddRowsWithData(table.Settings, rowsData.ToArray(), -1,true);
            }
        }

        /// <summary>
        /// Finds each activation setting by its label and converts the cell to its type. Only
        /// Slave-Axis is optional, and its name is resolved to a target through GetGmasNetworkChild
        /// on the target model.
        /// </summary>
        private void LoadTableActivation(IXLWorksheet ws, ECAMTableModel table, GMASECAMTableSettings settings , TargetModel targetModel)
        {
            var cell = ws.GetRightCellByName("Relative-Master-Pts");
            settings.RelativeMasterPoints = cell.GetValueAsBool();
            cell = ws.GetRightCellByName("Relative-Slave-Pts");
            settings.RelativeSlavePoints = cell.GetValueAsBool();
            cell = ws.GetRightCellByName("Slave-Axis");

            if (cell != null)
            {
                string targetName = cell.GetValueAsString();
                settings.SlaveAxis = GetGmasNetworkChild(targetModel, targetName);
            }

            cell = ws.GetRightCellByName("Slave-Units");
            cell = ws.GetRightCellByName("Master-Offset");
            settings.MasterOffset = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Slave-Offset");
            settings.SlaveOffset = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Master-Scaling");
            settings.MasterScaling = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Slave-Scaling");
            settings.SlaveScaling = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Max-Velocity");
            settings.MaxVelocity = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Max-Acc");
            settings.MaxAcceleration = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Max-Jerk");
            settings.MaxJerk = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Show-Upper-Limits");
            settings.ShowUpperLimits = cell.GetValueAsBool();
            cell = ws.GetRightCellByName("Curve-Style-Type");
            // Curve style type, curve style and master value source are stored as text, and
            // SerializationUtils maps that text back to the settings values.
            settings.IsCurveStyleFixed = SerializationUtils.GetCurveStyleType(cell.GetValueAsString());
            cell = ws.GetRightCellByName("Curve-Style");
            settings.CurveStyle = SerializationUtils.GetCurveStyle(cell.GetValueAsString());
            cell = ws.GetRightCellByName("Master-Sync-Pos");
            settings.MasterSyncPosition = cell.GetValueAsDouble();
            cell = ws.GetRightCellByName("Master-Value-Source");
            settings.MasterValueSource = SerializationUtils.GetMasterValueSource(cell.GetValueAsString());
        }
    }
}
