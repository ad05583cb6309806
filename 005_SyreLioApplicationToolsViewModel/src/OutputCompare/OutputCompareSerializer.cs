/*
 * Moves the two output compare models held by an OutputCompareVM to and from an .xlsx workbook,
 * one worksheet per model. SaveExcel and LoadExcel show the file dialogs, then pass the chosen
 * path to Save2Excel or LoadFromExcel, and remember the folder in the tool's settings model.
 * Saving writes a block of name/value rows into columns B to D, and for table modes a table a few
 * rows below. Loading finds the same sheets by name, reads the rows back by their key text, and
 * rebuilds the table entries.
 */
using ClosedXML.Excel;
using Common.Logging;
using SyreLio.ApplicationTools.Model.OutputCompare;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Model;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;

namespace SyreLio.ApplicationTools.ViewModel.OutputCompare
{
    /// <summary>
    /// Utility class to handle Excel serialization of OutputCompare loop module
    /// </summary>
    public static class OutputCompareSerializer
    {
        /// <summary>
        /// Shared logger; error paths in this class write the full exception text here before or
        /// instead of showing a message panel.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(OutputCompareSerializer));

        /// <summary>
        /// Cell address patterns filled in by GetCellName: column B holds the row key, C the first
        /// value and D the second value, e.g. "B{0}" with row 5 gives "B5".
        /// </summary>
        private const string fieldNameColumn = "B{0}";
        private const string fieldValueColumn = "C{0}";
        private const string fieldValue2Column = "D{0}";

        /// <summary>
        /// Save excel file.
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
		public static bool SaveExcel(OutputCompareVM vm)
        {
            // A null view model skips the dialog and writes nothing.
            if (vm != null)
            {
                try
                {
                    SaveFileDialog sfd = new SaveFileDialog();
                    sfd.Filter = "Excel (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                    sfd.FilterIndex = 1;

                    // The dialog opens in the folder last used by this tool; without a settings
                    // model or a stored path it falls back to the application tools folder from
                    // the current user settings.
                    if (vm.ToolModel.SettingsModel == null || string.IsNullOrEmpty(vm.ToolModel.SettingsModel.LoadSavePath))
                        sfd.InitialDirectory = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.ApplicationToolsFolder;
                    else
                        sfd.InitialDirectory = vm.ToolModel.SettingsModel.LoadSavePath;

                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // The workbook is written before the folder is remembered, so a failed
                        // save leaves the stored path unchanged.
                        Save2Excel(sfd.FileName, vm);

                        if (vm.ToolModel.SettingsModel != null)
                            vm.ToolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(sfd.FileName);
                    }
                }
                catch (IOException ex)
                {
                    // IOException messages are shown to the user as they are; any other exception
                    // gets a generic text in the panel.
                    log.Error(ex.ToString());
                    MessagePanel.ShowErrorMessagePanel("Error", ex.Message, MessageBoxButtons.OK);
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                    MessagePanel.ShowErrorMessagePanel("Error", "Unknown error!", MessageBoxButtons.OK);
                }
            }
            return false;
        }

        /// <summary>
        /// Load excel file.
        /// </summary>
        /// <param name="vm"></param>
        /// <returns></returns>
        public static bool LoadExcel(OutputCompareVM vm)
        {
            if (vm != null)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Excel (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;

                // Same folder choice as in SaveExcel, so both dialogs start in the folder of the
                // last load or save.
                if (vm.ToolModel.SettingsModel == null || string.IsNullOrEmpty(vm.ToolModel.SettingsModel.LoadSavePath))
                    openFileDialog.InitialDirectory = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.ApplicationToolsFolder;
                else
                    openFileDialog.InitialDirectory = vm.ToolModel.SettingsModel.LoadSavePath;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // LoadFromExcel catches its own exceptions, so the folder is remembered once a
                    // file is picked, even if its content could not be read.
                    LoadFromExcel(openFileDialog.FileName, vm);

                    if (vm.ToolModel.SettingsModel != null)
                        vm.ToolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(openFileDialog.FileName);
                }
            }
            return false;
        }

        /// <summary>
        /// Get the name of the cell
        /// </summary>
        /// <param name="format"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private static string GetCellName(string format, int line)
        {
            return string.Format(format, line);
        }

        /// <summary>
        /// Get the name of the worksheet
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
		private static string GetSheetName(OutputCompareModel model)
        {
            // Both saving and loading use this name, so a sheet is matched to a model only by its
            // OCNumber, e.g. OCNumber 2 gives "OutputCompare 2".
            return String.Format("OutputCompare {0}", model.OCNumber);
        }

        /// <summary>
        /// Save to Excel
        /// </summary>
        /// <param name="path"></param>
        /// <param name="vm"></param>
		private static void Save2Excel(string path, OutputCompareVM vm)
        {
            // A new empty workbook is built each time, so the saved file holds only the sheets
            // written below.
            var wb = new ClosedXML.Excel.XLWorkbook();
            //Save 2 models
            SaveModel(wb, vm.Model.Model1);
            SaveModel(wb, vm.Model.Model2);

            // The workbook is written to the path only after both models have been added.
            wb.SaveAs(path);
        }

        /// <summary>
        /// Save single model to seperate sheet in excel file
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="model"></param>
		private static void SaveModel(XLWorkbook wb, OutputCompareModel model)
        {
            // A null model gets no sheet in the workbook.
            if (model != null)
            {
                string sheetName = GetSheetName(model);
                //Add worksheet
                var ws = wb.Worksheets.Add(sheetName);

                //Fill in header info
                int line = 2;
                // Rows start at 2; with the thirteen header rows below they fill rows 2 to 14, and
                // i ends at 15.
                int i = line;

                // Enum and bool settings are stored as numbers: enums cast to int, bools as 1 or
                // 0. Column D holds the model's command string for the field where one is given.
                AddRow(ws, i++, "Mode", (int)model.Mode, model.GetCommandString("Mode"));
                AddRow(ws, i++, "Sensor selection", (int)model.SensorSelection, model.GetCommandString("SensorSelectionItem"));
                // No command string is passed here, so column D of this row stays empty.
                AddRow(ws, i++, "Digital output selection", (int)model.OutputSelection);
                AddRow(ws, i++, "Digital output logic", model.OutputSelectionLogic ? 1 : 0);
				AddRow(ws, i++, "Start Absolute Position", model.StartAbsolutePosition, model.GetCommandString("StartAbsolutePosition"));
				AddRow(ws, i++, "Delta Position", model.DeltaPosition, model.GetCommandString("DeltaPosition"));
				AddRow(ws, i++, "Pulse Duration", model.PulseDuration, model.GetCommandString("PulseDuration"));
				AddRow(ws, i++, "Number of Desired Pulses", model.NumberOfPulses, model.GetCommandString("NumberOfPulses"));
				AddRow(ws, i++, "Select Table", (int)model.TableSelect, model.GetCommandString("TableSelect"));
				AddRow(ws, i++, "Start Index", model.TableFirstIndex, model.GetCommandString("TableFirstIndex"));
				AddRow(ws, i++, "End Index", model.TableLastIndex, model.GetCommandString("TableLastIndex"));
				AddRow(ws, i++, "Convert Table", model.ConvertTablePositions ? 1 : 0, model.GetCommandString("ConvertTablePositions"));
				// The key texts written in these rows are the same strings LoadModel switches on,
				// so renaming one breaks loading of that field.
				AddRow(ws, i++, "Direction", (int)model.AxisDirection, model.GetCommandString("AxisDirection"));

				if (model.Mode == OutputCompareMode.TablePositionTime)
				{
					// Skips five rows after the header block, e.g. from 15 to 20, so the table
					// header lands on row 20 with entries from row 21. The empty rows also end the
					// header loop in LoadModel.
					i += 5;
					AddRow(ws, i++, "Index", "Pos");
					foreach(var entry in model.TableItems)
					{
						// Index goes to column B and Pos1 to column C; LoadModel reads the
						// positions back from C but recomputes the index rather than reading B.
						AddRow(ws, i++, entry.Index, entry.Pos1);
					}
				}
				else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
				{
					i += 5;
					AddRow(ws, i++, "Index", "Pos On", "Pos Off");
					foreach (var entry in model.TableItems)
					{
						// Pos2 goes to column D, where LoadModel reads it as the second position
						// of each entry.
						AddRow(ws, i++, entry.Index, entry.Pos1, entry.Pos2);
					}
				}

			}
        }

        /// <summary>
        /// Add row to excel sheet
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="line"></param>
        /// <param name="val"></param>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="val3"></param>
        private static void AddRow(IXLWorksheet ws, int line, object val, object val1, object val2 = null, object val3 = null)
        {
            //Write Key
            string cellName = GetCellName(fieldNameColumn, line);
            // The key cell in column B is written and the whole column is set to width 25 on every
            // call.
            ws.Cell(cellName).Value = XLCellValue.FromObject(val);
            ws.Cell(cellName).WorksheetColumn().Width = 25;
            //Write value 1
            cellName = GetCellName(fieldValueColumn, line);
            ws.Cell(cellName).WorksheetColumn().Width = 20;
            ws.Cell(cellName).Value = XLCellValue.FromObject(val1);
            // A null val2 leaves column D of this row untouched.
            if (val2 != null)
            {
                //Write value 2
                cellName = GetCellName(fieldValue2Column, line);
                ws.Cell(cellName).WorksheetColumn().Width = 20;
                ws.Cell(cellName).Value = XLCellValue.FromObject(val2);
            }
            if (val3 != null)
            {
                //Write value 3
                cellName = GetCellName(fieldValue2Column, line);
                ws.Cell(cellName).WorksheetColumn().Width = 20;
                ws.Cell(cellName).Value = XLCellValue.FromObject(val3);
            }
        }

        /// <summary>
        /// Load form excel file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="vm"></param>
		private static void LoadFromExcel(string path, OutputCompareVM vm)
        {
            try
            {
                if (vm != null)
                {
                    // The workbook is opened from the path; errors opening or reading it are
                    // caught below.
                    var wb = new XLWorkbook(path);
                    if (wb != null)
                    {
                        // Both models have their errors cleared with the OCNumber of the currently
                        // active model.
                        int ocNumber = vm.GetActiveModel().OCNumber;
                        //Load 2 models
                        vm.Model.Model2.ClearErrors(ocNumber);
                        // Model2 is loaded before Model1; each LoadModel result is kept so that a
                        // failure in either one triggers the single message below.
                        bool isOk2 = LoadModel(wb, vm.Model.Model2);

                        vm.Model.Model1.ClearErrors(ocNumber);
                        bool isOk1 = LoadModel(wb, vm.Model.Model1);

						if ((!isOk1) || (!isOk2))
						{
							MessagePanel.ShowErrorMessagePanel("Error", String.Format("Setting file '{0}' is invalid", path), MessageBoxButtons.OK);
						}
					}
                }
            }
            catch (IOException ex)
            {
                log.Error(ex.ToString());
                MessagePanel.ShowErrorMessagePanel("Error", ex.Message, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                // Other exceptions are only logged, so the user sees no message for them.
                log.Error(String.Format("Fail to load '{0}'\n{1}", path, ex.ToString()));
            }
        }

        /// <summary>
        /// Load single model from its sheet in excel file
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="model"></param>
		private static bool LoadModel(XLWorkbook wb, OutputCompareModel model)
        {
			bool isLoaded = false;
            try
            {
                string sheetName = GetSheetName(model);
                IXLWorksheet ws = null;
                // A sheet named after the model's OCNumber is required; when it is not there the
                // model is left unchanged.
                if (wb.TryGetWorksheet(sheetName, out ws) && ws != null)
                {
                    //Find mode line
                    var start = ws.FindCell("Mode");
                    IXLCell cell = null;
                    if (start != null)
                    {
                        cell = start.CellRight();
                        OutputCompareMode mode;
                        // The saved mode is an int, and Enum.TryParse also accepts its numeric
                        // text, e.g. "1", as well as a name, ignoring case. An unparsable value
                        // keeps the current mode.
                        if (cell != null && Enum.TryParse(cell.GetString(), true, out mode))
                        {
                            //Set mode
                            model.SetMode(mode);
                        }
                    }
                    else
                        return false;

                    //Load all rows one by one
                    start = start.CellBelow();
                    // Walks down the key column from the row after "Mode" and stops at the first
                    // empty cell. In a saved file this is row 15, right after the header block.
                    while (!start.IsEmpty())
                    {
                        var name = start.GetString();
                        cell = start.CellRight();
                        switch (name)
                        {
                            case "Mode":
                                // Mode was already applied before the loop, so its row is skipped
                                // here.
                                break;
                            case "Sensor selection":
                                // The enum is read from the cell, cast to int, and turned into the
                                // model's selection item by GetSensorSelection.
                                model.SensorSelectionItem = model.GetSensorSelection((int)cell.GetValueAsEnum<OutputCompareSensorSelection>());
                                break;
                            case "Digital output selection":
                                model.OutputSelection = cell.GetValueAsEnum<OutputCompareOutput>();
                                break;
                            case "Digital output logic":
                                model.OutputSelectionLogic = cell.GetValueAsBool();
                                break;
                            case "Start Absolute Position":
                                if (cell == null)
                                    break;
                                model.StartAbsolutePosition = cell.GetValueAsInt();
								break;
							case "Delta Position":
								model.DeltaPosition = cell.GetValueAsInt();
								break;
							case "Pulse Duration":
								model.PulseDuration = cell.GetValueAsInt();
								break;
							case "Number of Desired Pulses":
								model.NumberOfPulses = cell.GetValueAsInt();
								break;
							case "Select Table":
                                model.TableSelect = cell.GetValueAsEnum<OutputCompareTableSelect>();
                                break;
                            case "Start Index":
                                model.TableFirstIndex = cell.GetValueAsInt();
                                break;
                            case "End Index":
                                // The end index is applied together with TableFirstIndex, which is
                                // set only if the "Start Index" row comes earlier, as it does in
                                // SaveModel's row order.
                                model.SetTableIndexes(model.TableFirstIndex, cell.GetValueAsInt(), true);
                                break;
                            case "Convert Table":
                                model.ConvertTablePositions = cell.GetValueAsBool();
                                break;
                            case "Direction":
                                model.AxisDirection = cell.GetValueAsEnum<OutputCompareAxisDirection>();
                                break;
                            // Unknown keys are ignored, so extra rows in the block do not stop
                            // loading.
                            default:
                                break;
                        }
                        start = start.CellBelow();
                    }
                    //Load table if needed
                    if (model.IsTableMode)
                    {
                        var items = new ObservableCollection<TableEntry>();
                        int i = 0;
                        // The search starts from the "Index" header of the table that SaveModel
                        // writes below the settings block.
                        start = ws.FindCell("Index");
                        if (start != null)
                        {
                            start = start.CellBelow();
                            // Moves from the header down to the first entry row and then right to
                            // column C, so reading starts at the first position and skips the
                            // stored index.
                            start = start.CellRight();
                            // Existing entries are cleared only after the table header has been
                            // found, so a sheet without one keeps the current table.
                            model.TableItems.Clear();

							// Reading stops at the first row whose column C is empty, or when
							// there is no cell left.
							while (start != null && !string.IsNullOrEmpty(start.GetString()))
                            {
                                // The index comes from TableFirstIndex and the row count, not from
                                // column B; see GetIndex.
                                int index = GetIndex(model, i);
                                cell = start;
                                int pos1 = cell.GetValueAsInt();
                                cell = cell.CellRight();
								int pos2 = 0;
								// An empty column D, as in TablePositionTime sheets, gives a
								// second position of 0.
								if (!cell.IsEmpty())
								{
									pos2 = cell.GetValueAsInt();
								}
								TableEntry entry = new TableEntry
                                {
                                    Index = index,
                                    Pos1 = pos1,
                                    Pos2 = pos2
                                };
                                items.Add(entry);
                                // Each new entry is registered with the model through
                                // SetTableEntryChngedEvent before the collection is assigned.
                                model.SetTableEntryChngedEvent(entry);
                                start = start.CellBelow();
                                ++i;
                            }
                            // The whole collection is replaced at once after all rows are read,
                            // instead of adding to TableItems row by row.
                            model.TableItems = items;
                        }
                        // Points are invalidated in table mode even when no table header was
                        // found.
                        model.InvalidatePoints();
                    }
                }

				isLoaded = true;
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }
			// False only when "Mode" was missing or an exception was thrown and logged.
			return isLoaded;
        }

        /// <summary>
        /// Index for the i-th table row, counted from TableFirstIndex. With TableFirstIndex 10,
        /// TablePositionTime gives 10, 11, 12, and TablePosOnPosOff steps by two, giving 10, 12,
        /// 14. Any other mode gives 0.
        /// </summary>
        private static int GetIndex(OutputCompareModel model, int i)
        {
            if (model.Mode == OutputCompareMode.TablePositionTime)
            {
                return model.TableFirstIndex + i;
            }
            else if (model.Mode == OutputCompareMode.TablePosOnPosOff)
            {
                return model.TableFirstIndex + i * 2;
            }
            else
                return 0;
        }

        /// <summary>
        /// Find header line
        /// </summary>
        /// <param name="ws"></param>
        /// <returns></returns>
		private static int FindHederLine(IXLWorksheet ws)
        {
            return 2;
        }

    }
}
