/*
 * Writes a path simulation table and its settings to one Excel worksheet named "General" with
 * ClosedXML, and rebuilds a table editing model from such a sheet. Save fills the sheet from the
 * top with a running row counter: title and version, general settings, the selected chart axes,
 * the position chart settings, then one row per table row, each optionally followed by a block of
 * grouped rows holding its motion command properties. Load finds sections by searching for the
 * label texts Save writes, not by fixed row numbers, and then walks the table cell by cell. The
 * labels, the column order and the ";" separator must therefore match between the two halves. Row
 * outline grouping is part of the format, because Load uses it to find where a command's property
 * block ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Common.Logging;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.ErrorProcessing;
using SyreLio.GmasScriptManager.Model.Commands;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.View.Model.TableEditor;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel.Commands;
using GeneralSettingsModel = SyreLio.PathEditor.Model.PathSimulGeneralSettingsModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;


namespace SyreLio.PathEditor.ViewModel
{
    /// <summary>
    /// Holds no instance state; every method works only on the workbook, worksheet or models passed
    /// in. The Save and Load halves are bound together only by the sheet layout they share.
    /// </summary>
    public class PathSimulationModel
    {
        #region Fields

        /// <summary>
        /// One logger shared by all instances; every failure path writes to it before or instead of
        /// showing a message.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(PathSimulationModel));

        /// <summary>
        /// Joins the elements of an array into a single cell, both for group start positions and
        /// for array-valued command properties. Load splits start positions on its first character,
        /// and property values on the whole string.
        /// </summary>
        private const string VALUES_SEPARATOR = ";";

        #endregion Fields

        #region Methods

        // Public Methods (1) 

        public bool Save(string path, PathEditorToolViewModel toolModel)
        {
            // Stays false when no tool model or inner model is given, so the caller gets false
            // without any error message in that case.
            bool result = false;
            if (toolModel != null && toolModel.Model != null)
            {
                try
                {
                    // The workbook exists only in memory until SaveAs writes it. Nothing is
                    // written to disk when an exception is raised before that call.
                    var wb = new XLWorkbook();

                    // Only one sheet is created. Load looks for exactly this name and reads
                    // nothing at all if it is absent.
                    var ws1 = CreateAndAddWorksheet(wb, "General");
                    SaveWs(ws1, toolModel);

                    // Reached even when SaveWs returned early for a missing simulation view model,
                    // so the file is then written with an empty "General" sheet and the method
                    // returns true.
                    wb.SaveAs(path);
                    result = true;
                }
                catch (Exception ex)
                {
                    // Any exception from building or writing the workbook ends here: it is logged
                    // with the path, shown as an export failure, and reported to the caller as
                    // false.
                    Log.Error(String.Format(Properties.Resources.PathSimulationModel_Save_, path, ex));
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ExportFailed, true, "SaveFile", ex.Message);
                    result = false;
                }
            }

            return result;
        }
        #endregion Methods 

        #region Save

        protected IXLWorksheet CreateAndAddWorksheet(XLWorkbook wb, string name)
        {
            return wb.Worksheets.Add(name);
        }

        /// <summary>
        /// Writes the whole layout with numCell as the current row number. Each "numCell++" inside
        /// an address uses the row first and then advances, so a label and its value on one row use
        /// "A" + numCell and "B" + numCell++. The returned order of sections is the order Load
        /// expects to find them in.
        /// </summary>
        protected void SaveWs(IXLWorksheet ws, PathEditorToolViewModel pathEditorToolViewModel)
        {
            PathSimulationViewModel simulationViewModel = pathEditorToolViewModel.PathSimulationViewModel;
            if (simulationViewModel == null)
            {
                return;
            }

            // Rows are 1-based. Example trace: A1 holds the title, A2 "Version" with B2 "1.0", and
            // A3 "Settings"; the first setting then starts on row 4.
            int numCell = 1;

            IXLCell cFileTitle = ws.SetCellValue("A" + numCell++, "Maestro Path Simulation", true);
            cFileTitle.WorksheetColumn().AdjustToContents();

            ws.SetCellValue("A" + numCell, "Version", true);
            cFileTitle = ws.GetCell("B" + numCell++);
            // The version is written as text. Load searches for the "Version" label but does not
            // use the value.
            cFileTitle.SetValue("1.0");


            ws.SetCellValue("A" + numCell++, "Settings", true);

            // The settings block is written only when Settings is a PathSimulGeneralSettingsModel.
            // With any other type the rows are skipped, and Load then finds no "Show Upper Limits"
            // label and keeps its defaults.
            var generalSettingsModel = pathEditorToolViewModel.Settings as GeneralSettingsModel;
            if (generalSettingsModel != null)
            {
                ws.SetCellValue("A" + numCell, "Use Target Cycle Time", false);
                ws.SetCellValue("B" + numCell++, generalSettingsModel.UseTargetCycleTime, false);
                // The Cycle Time row exists only when the target cycle time is not used. Load
                // mirrors this and reads Cycle Time only when the loaded flag is false. With the
                // flag true, the settings take rows 4 to 8 instead of 4 to 9.
                if (!generalSettingsModel.UseTargetCycleTime)
                {
                    ws.SetCellValue("A" + numCell, "Cycle Time", false);
                    ws.SetCellValue("B" + numCell++, generalSettingsModel.CycleTime, false);
                }

                ws.SetCellValue("A" + numCell, "Resolution", false);
                // The resolution is stored as its selection index, not as a value. Load puts it
                // back into SelectedResolutionIndex, so the meaning depends on the order of the
                // resolution list.
                int resolution = generalSettingsModel.SelectedResolutionIndex;
                ws.SetCellValue("B" + numCell++, resolution, false);

                ws.SetCellValue("A" + numCell, "Show Upper Limits", false);
                ws.SetCellValue("B" + numCell++, generalSettingsModel.ShowUpperLimits, false);

                ws.SetCellValue("A" + numCell, "Default Limits", false);
                ws.SetCellValue("B" + numCell++, generalSettingsModel.UseDefaultLimits, false);

                ws.SetCellValue("A" + numCell, "Take Limits From File Path", false);
                ws.SetCellValue("B" + numCell++, generalSettingsModel.TakeLimitsFromFilePath, false);
            }

            // Leaves an empty row between sections. Load never relies on these gaps because it
            // locates sections by label.
            numCell++;

            ws.SetCellValue("A" + numCell++, "Axis Collection Charts Settings", true);
            ws.SetCellValue("A" + numCell++, "Selected Axes", true);
            cFileTitle.WorksheetColumn().AdjustToContents();

            // Axes are saved by name in column B, with "Group" in column C for group axes. Load
            // matches on both the name and the group flag.
            GroupSettingsModel groupSettings = pathEditorToolViewModel.SelectedMaestroTab.AxisCollectionRecorderData.GroupSettings;
            if (groupSettings != null && groupSettings.SelectedAxes != null)
            {
                var utils = new PathSimulationUtils();
                foreach (AxisElement axis in groupSettings.SelectedAxes)
                {
                    // Only selected axes that the table actually uses are written, so a selected
                    // but unused axis is not selected again after loading.
                    if (utils.IsAxisInUsedInTable(axis, pathEditorToolViewModel.SelectedMaestroTab))
                    { 
                        cFileTitle = ws.SetCellValue("B" + numCell, axis.Name, false);
                        if (axis.IsGroup)
                        {
                            ws.SetCellValue("C" + numCell, "Group", false);
                        }
                        // Outlines each axis row. Load does not use this outline to end the axis
                        // list; it stops at the first empty name in column B.
                        cFileTitle.WorksheetRow().Group();
                        numCell++;
                    }
                }
            }

            numCell++;
            // Returns the next free row after the chart settings, so the table header is placed
            // below them after one more empty row.
            numCell = AddPositionChartSettings(ws, numCell, groupSettings);

            numCell++;
            // Table header row. Load finds "Row Index" to locate the table, and checks for "Group"
            // in column E and "Num Of Axes" in column F to decide how many columns each row has.
            // Renaming these headers changes how Load reads the columns.
            ws.SetCellValue("A" + numCell, "Row Index", true);
            ws.SetCellValue("B" + numCell, "Comment", true);
            cFileTitle = ws.SetCellValue("C" + numCell, "Wait", true);
            cFileTitle.WorksheetColumn().AdjustToContents();
            cFileTitle = ws.SetCellValue("D" + numCell, "Target", true);
            cFileTitle.WorksheetColumn().AdjustToContents();
            cFileTitle = ws.SetCellValue("E" + numCell, "Group", true);
            cFileTitle.WorksheetColumn().AdjustToContents();
            cFileTitle = ws.SetCellValue("F" + numCell, "Num Of Axes", true);
            cFileTitle.WorksheetColumn().AdjustToContents();
            cFileTitle = ws.SetCellValue("G" + numCell, "Motion Command", true);
            cFileTitle.WorksheetColumn().AdjustToContents();
            cFileTitle = ws.SetCellValue("H" + numCell, "Start Position", true);
            cFileTitle.WorksheetColumn().AdjustToContents();
            // Starts a printed page break at the header row.
            cFileTitle.WorksheetRow().AddHorizontalPageBreak();
            numCell++;

            // Rows of any other TableRowModel type are skipped and leave no trace in the sheet.
            foreach (TableRowModel tableRow in simulationViewModel.TableModel.TableRows)
            {
                if (tableRow is PathSimulationTableRowModel)
                {
                    PathSimulationTableRowModel pathSimulationTableRow = (tableRow as PathSimulationTableRowModel);

                    // Column A holds the row index. Load treats the first empty A cell in table
                    // position as the end of the table, so every saved row needs a non-empty
                    // index.
                    IXLCell rowCell = ws.SetCellValue("A" + numCell, tableRow.Index, false);
                    ws.SetCellValue("B" + numCell, pathSimulationTableRow.Comment, false);
                    ws.SetCellValue("C" + numCell, pathSimulationTableRow.Wait, false);
                    // An invalid target is written under its SourceName, the name read from the
                    // file, so saving it again keeps the unresolved name instead of the invalid
                    // placeholder's own name.
                    string target = (pathSimulationTableRow.IsInValidTarget) ? (pathSimulationTableRow.Target as InvalidTarget).SourceName : pathSimulationTableRow.Target.Name;
                    ws.SetCellValue("D" + numCell, target, false);
                    ws.SetCellValue("E" + numCell, pathSimulationTableRow.IsGroupTarget, false);
                    ws.SetCellValue("F" + numCell, pathSimulationTableRow.NumOfAxes, false);

                    // Column H receives the start position. It is fetched before the branch
                    // because both cases write into it.
                    cFileTitle = ws.GetCell("H" + numCell);
                    if (pathSimulationTableRow.IsGroupTarget)
                    {
                        string notAvailable = Properties.Resources.NAText;
                        // A group row with no start positions leaves H empty. Load then parses an
                        // empty string and gets a single null entry.
                        if (pathSimulationTableRow.StartPositions != null)
                        {
                            // The nullable positions are joined with VALUES_SEPARATOR, using the
                            // NA text for missing entries. Load turns any part that does not parse
                            // as a number back into null.
                            string startPositions = new PathSimulationUtils().JoinFormattedNullableArray(notAvailable, pathSimulationTableRow.StartPositions,
                                pathSimulationTableRow.NumOfAxes, VALUES_SEPARATOR);
                            cFileTitle.SetValue(startPositions);
                        }

                    }
                    else
                    {
                        // A single-axis start position is written as text with ToString in the
                        // current culture, and Load parses it with Double.TryParse in the current
                        // culture.
                        cFileTitle.SetValue(pathSimulationTableRow.StartPosition.ToString());
                    }

                    List<IXLCell> cells = new List<IXLCell>();
                    cells.Add(rowCell);
                    // Collects six cells, A through F: the index cell plus five steps to the
                    // right. The outside border covers these cells and not the command and start
                    // position columns G and H.
                    for (int i = 0; i < 5; i++)
                    {
                        rowCell = rowCell.CellRight();
                        cells.Add(rowCell);
                    }
                    cells.SetBorder(BorderIdentification.Outside, XLBorderStyleValues.Thin);

                    // A row with a command gets the command title in G, then a header row
                    // "<MethodName>Command Properties" in A, then one grouped row per written
                    // property. Example with method name "Move": the header text is "MoveCommand
                    // Properties", and Load cuts off the suffix to get back "Move".
                    if (pathSimulationTableRow.MotionCommand != null)
                    {
                        var motionCommandName = pathSimulationTableRow.MotionCommand.CommandTitle;
                        ws.SetCellValue("G" + numCell, motionCommandName, false);
                        cFileTitle.WorksheetColumn().AdjustToContents();

                        numCell++;
                        // The header row itself is not outlined. Load relies on this: it detects
                        // the header by its text, and then reads grouped rows below it until it
                        // reaches a row with outline level 0.
                        ws.SetCellValue("A" + numCell, pathSimulationTableRow.MotionCommand.MethodName + "Command Properties", true);
                        numCell++;
                        foreach (var prop in pathSimulationTableRow.MotionCommand.PropertyList)
                        {
                            // Hidden properties, properties without a display name, and the "Axis
                            // Name" and "Group Name" properties are not written. Load therefore
                            // never finds them, and they keep whatever value the command sets up.
                            if (prop.IsPropertyVisible && prop.DisplayName != null && !prop.DisplayName.Equals("Axis Name") && !prop.DisplayName.Equals("Group Name"))
                            {
                                var propType = prop.GetValue();
                                // The runtime type name of the value selects the format. Double
                                // and Single arrays get the label suffix "Array", which Load
                                // removes by splitting on "Array".
                                if (propType.GetType().Name.Equals("Double[]"))
                                {
                                    cFileTitle = ws.SetCellValue("A" + numCell, prop.DisplayName + "Array", false);
                                    // Outlines the property row so that Load treats it as part of
                                    // this command's block.
                                    cFileTitle.WorksheetRow().Group();

                                    var valueArray = propType as double[];
                                    string propValue = String.Empty;
                                    if (valueArray != null && valueArray.Length > 0)
                                    {
                                        foreach (double propertyVal in valueArray)
                                        {
                                            // Example: {1, 2.5, 3} builds "1;2.5;3;", and the
                                            // Substring below removes the trailing separator to
                                            // give "1;2.5;3". An empty array leaves B blank and
                                            // writes only the label.
                                            propValue = propValue + propertyVal + VALUES_SEPARATOR;
                                        }

                                        propValue = propValue.Substring(0, propValue.Length - 1);

                                        cFileTitle = ws.GetCell("B" + numCell);
                                        cFileTitle.SetValue(propValue);
                                    }
                                }
                                else if (propType.GetType().Name.Equals("Single[]"))
                                {
                                    cFileTitle = ws.SetCellValue("A" + numCell, prop.DisplayName + "Array", false);
                                    cFileTitle.WorksheetRow().Group();

                                    var valueArray = propType as Single[];
                                    string propValue = String.Empty;
                                    if (valueArray != null && valueArray.Length > 0)
                                    {
                                        foreach (Single propertyVal in valueArray)
                                        {
                                            // Each float is widened to double before it is turned
                                            // into text, so the written digits are those of the
                                            // double value. These can be more digits than the
                                            // float's own text form.
                                            double val = propertyVal;
                                            propValue = propValue + val + VALUES_SEPARATOR;
                                        }

                                        propValue = propValue.Substring(0, propValue.Length - 1);

                                        cFileTitle = ws.GetCell("B" + numCell);
                                        cFileTitle.SetValue(propValue);
                                    }
                                }
                                else
                                {
                                    cFileTitle = ws.SetCellValue("A" + numCell, prop.DisplayName, false);
                                    cFileTitle.WorksheetRow().Group();
                                    // Scalar values, including enums and list items, are passed to
                                    // SetCellValue as objects. Load reads them back by the
                                    // property's type in UpdatePropertiesValue.
                                    ws.SetCellValue("B" + numCell, propType, false);
                                }
                                numCell++;
                            }
                        }
                    }
                    else
                    {
                        // A row without a command is followed directly by the next row.
                        numCell++;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the axis count of a GMAS group target, the stored count of an invalid target, and
        /// null for any other target type or a null target.
        /// </summary>
        private int? GetNumOfAxes(TargetModel targetModel)
        {
            if (targetModel is GMASGroupTargetModel)
            {
                return ((GMASGroupTargetModel)targetModel).Axes.Count;
            }
            else if (targetModel is InvalidTarget)
            {
                return ((InvalidTarget)targetModel).NumOfAxes;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the chart dimension and the X, Y and Z axis names and returns the next free row.
        /// With null group settings only the section title and the "Chart Dimension" label are
        /// written, and the returned row is the label's own row.
        /// </summary>
        private int AddPositionChartSettings(IXLWorksheet ws, int numCell, GroupSettingsModel groupSettings)
        {
            ws.SetCellValue("A" + numCell++, "Position Chart Settings", true);

            ws.SetCellValue("A" + numCell, "Chart Dimension", false);
            if (groupSettings != null)
            {
                ws.SetCellValue("B" + numCell++, groupSettings.ChartDimension, false);
                ws.SetCellValue("A" + numCell, "X Axis", false);

                // Axes beyond the chart's dimension are written as "N/A". With D1, X and Y are
                // "N/A"; with D2, only Z is. Load turns "N/A" back into no axis.
                if (groupSettings.ChartDimension == DimensionsEnum.D1)
                {
                    ws.SetCellValue("B" + numCell, "N/A", false);
                }
                else if (groupSettings.XAxis != null)
                {
                    ws.SetCellValue("B" + numCell, groupSettings.XAxis.Name, false);
                }
                numCell++;

                ws.SetCellValue("A" + numCell, "Y Axis", false);
                if (groupSettings.ChartDimension == DimensionsEnum.D1)
                {
                    ws.SetCellValue("B" + numCell, "N/A", false);
                }
                else if (groupSettings.YAxis != null)
                {
                    ws.SetCellValue("B" + numCell, groupSettings.YAxis.Name, false);
                }
                numCell++;

                ws.SetCellValue("A" + numCell, "Z Axis", false);
                if (groupSettings.ChartDimension == DimensionsEnum.D1 || groupSettings.ChartDimension == DimensionsEnum.D2)
                {
                    ws.SetCellValue("B" + numCell, "N/A", false);
                }
                else if (groupSettings.ZAxis != null)
                {
                    ws.SetCellValue("B" + numCell, groupSettings.ZAxis.Name, false);
                }
                numCell++;
            }

            return numCell;
        }
        #endregion Save

        #region Load

        /// <summary>
        /// Builds a new PathSimulTableEditingModel from the "General" sheet and reports through
        /// axesNotExists whether any table target could not be resolved. Sections are read by
        /// label: the general settings, then the table, then the selected chart axes and position
        /// chart settings. Every caught exception is logged and shown as an import failure, and the
        /// model read so far is still returned.
        /// </summary>
        public TableEditingBaseModel Load(string path, TargetModel gmasTarget, PathSimulationViewModel simulationViewModel, out bool axesNotExists)
        {
            var result = new PathSimulTableEditingModel();
            axesNotExists = false;
            if (result != null)
            {
                try
                {
                    var wb = new XLWorkbook(path);
                    
                    IXLWorksheet ws;
                    // When the sheet is missing, ws stays null and the method returns the new
                    // model with its default content, marked not dirty.
                    wb.TryGetWorksheet("General", out ws);
                    if (ws != null)
                    {
                        IXLCell pathDatacFile1 = ws.FindCell("Maestro Path Simulation"); 
                        pathDatacFile1 = ws.FindCell("Version");

                        // "Show Upper Limits" guards the whole settings block. If this label is
                        // not found, none of the other settings are read, even when their labels
                        // are present.
                        IXLCell pathData = ws.FindCell("Show Upper Limits");
                        if (pathData != null)
                        {
                            pathData = pathData.CellRight();
                            GeneralSettingsModel generalSettings = result.Settings as GeneralSettingsModel;
                            if (generalSettings != null)
                            {
                                generalSettings.ShowUpperLimits = pathData.GetValueAsBool();

                                pathData = ws.FindCell("Use Target Cycle Time");

                                if (pathData != null)
                                {
                                    pathData = pathData.CellRight();
                                    generalSettings.UseTargetCycleTime = pathData.GetValueAsBool();
                                }

                                if (!generalSettings.UseTargetCycleTime)
                                {
                                    pathData = ws.FindCell("Cycle Time");
                                    if (pathData != null)
                                    {
                                        pathData = pathData.CellRight();
                                        // A blank value cell keeps the model's default cycle time
                                        // instead of parsing an empty cell.
                                        if (!pathData.Value.IsBlank)
                                        {
                                            generalSettings.CycleTime = pathData.GetValueAsUInt();
                                        }
                                    }
                                }

                                pathData = ws.FindCell("Resolution");
                                if (pathData != null)
                                {
                                    pathData = pathData.CellRight();
                                    if (!pathData.Value.IsBlank)
                                    {
                                        generalSettings.SelectedResolutionIndex = pathData.GetValueAsInt();
                                    }
                                }
                                
                                pathData = ws.FindCell("Default Limits");
                                if (pathData != null)
                                {
                                    pathData = pathData.CellRight();
                                    generalSettings.UseDefaultLimits = pathData.GetValueAsBool();
                                }

                                pathData = ws.FindCell("Take Limits From File Path");
                                if (pathData != null)
                                {
                                    pathData = pathData.CellRight();
                                    // The limits file path is taken as the text form of the cell
                                    // value.
                                    generalSettings.TakeLimitsFromFilePath = pathData.Value.ToString();
                                }
                            }
                        }

                        // The chart section is located now, but it is read only after the table,
                        // and only when a "Row Index" header exists.
                        IXLCell chartSettingsData = ws.FindCell("Axis Collection Charts Settings");
                        pathData = ws.FindCell("Row Index");
                        if (pathData != null)
                        {
                            GetTable(pathData, result, simulationViewModel, ref axesNotExists);

                            if (chartSettingsData != null)
                            {
                                // The cell below the section title is the "Selected Axes" row.
                                // Moving right puts the cursor in column B, just above the first
                                // axis name.
                                pathData = chartSettingsData.CellBelow();

                                GroupSettingsModel groupSettings = result.AxisCollectionRecorderData.GroupSettings;
                                if (groupSettings == null)
                                {
                                    Log.Error("groupSettings == null");
                                }
                                else
                                {
                                    // The default selection is cleared so that the file's
                                    // selection replaces it rather than adding to it.
                                    result.AxisCollectionRecorderData.GroupSettings.SelectedAxes.Clear();

                                    pathData = pathData.CellRight();
                                    // pathData is not null when the loop starts, and it stays set
                                    // through it. The loop ends only when an empty name is found
                                    // in column B.
                                    while (pathData != null)
                                    {
                                        pathData = pathData.CellBelow();
                                        string axisName = pathData.GetValueAsString();
                                        if (String.IsNullOrEmpty(axisName))
                                        {
                                            break;
                                        }

                                        pathData = pathData.CellRight();
                                        string isGroup = pathData.GetValueAsString();
                                        bool groupAsBool = false;
                                        // Only the exact text "Group" in column C marks a group
                                        // axis. An empty or different text means a plain axis.
                                        if (!string.IsNullOrEmpty(isGroup) && isGroup.Equals("Group"))
                                        {
                                            groupAsBool = true;
                                        }

                                        // Both the name and the group flag must match, so an axis
                                        // and a group with the same name are kept apart. Names not
                                        // found in AxesList are skipped without a message.
                                        AxisElement axis = result.AxesList.FirstOrDefault(x => x.Name == axisName && x.IsGroup == groupAsBool);

                                        if (axis != null)
                                        {
                                            // Inserted in the order given by GetAxisNameToSort, so
                                            // the selection is sorted whatever the order of rows
                                            // in the file.
                                            CollectionUtils.AddSorted(groupSettings.SelectedAxes, axis, new PathSimulationUtils().GetAxisNameToSort);
                                        }

                                        // Steps back to column B so the next CellBelow reads the
                                        // next axis name.
                                        pathData = pathData.CellLeft();
                                    }

                                    // SelectAll acts as a tri-state: true when every axis is
                                    // selected, null for a partial selection. Example: 3 of 3
                                    // selected gives true, 2 of 3 gives null, and an empty
                                    // AxesList with nothing selected gives 0 == 0, which is true.
                                    if (groupSettings.SelectedAxes.Count == result.AxesList.Count)
                                    {
                                        groupSettings.SelectAll = true;
                                    }
                                    else
                                    {
                                        groupSettings.SelectAll = null;
                                    }

                                    // pathData is the empty B cell that ended the axis list. From
                                    // there the position chart settings are searched below it.
                                    pathData = LoadPositionChartSettings(ws, pathData, groupSettings);
                                }
                            }

                        }
                    }
                    // Cleared after all the setters above have run, so a freshly loaded model does
                    // not count as changed. A caught exception skips this line.
                    result.IsDirty = false;
                }
                catch (NotValidExcelFileException ex)
                {
                    Log.Error(ex);
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ImportFailed, true, "LoadFile", ex.Message);
                }
                catch (IOException ex)
                {
                    Log.Error(ex);
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ImportFailed, true, "LoadFile", ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Error(String.Format("Fail to load '{0}'\n{1}", path, ex));
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ImportFailed, true, "LoadFile", ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Restores the chart dimension and X, Y and Z axes. It starts the label search from the
        /// row below the selected axes and moves one column back to A after each value, so each
        /// FindCell starts in column A.
        /// </summary>
        private IXLCell LoadPositionChartSettings(IXLWorksheet wsGeneral, IXLCell fromCell, GroupSettingsModel groupSettings)
        {
            string xAxis = null;
            string yAxis = null;
            string zAxis = null;
            // Moves the start cell back to column A. The labels Save writes are all in column A.
            while (fromCell.Address.ColumnNumber > 1)
            {
                fromCell = fromCell.CellLeft();
            }

            IXLCell pathData = null;
            pathData = wsGeneral.FindCell("Position Chart Settings", fromCell);
            pathData = wsGeneral.FindCell("Chart Dimension", pathData);
            if (pathData != null)
            {
                pathData = pathData.CellRight();
                string dimension = pathData.GetValueAsString();
                DimensionsEnum dim;
                // Parsed case-insensitively. Text that is not a member name leaves the current
                // ChartDimension unchanged.
                if (Enum.TryParse(dimension, true, out dim))
                {
                    groupSettings.ChartDimension = dim;
                }
            }
            pathData = pathData.CellLeft();

            pathData = wsGeneral.FindCell("X Axis", pathData);
            if (pathData != null)
            {
                pathData = pathData.CellRight();
                string xAx = pathData.GetValueAsString();
                // "N/A" marks an axis beyond the chart's dimension and is treated as no axis.
                if (xAx.Equals("N/A"))
                {
                    xAxis = null;
                }
                else
                {
                    xAxis = xAx;
                }
            }

            pathData = pathData.CellLeft();
            pathData = wsGeneral.FindCell("Y Axis", pathData);
            if (pathData != null)
            {
                pathData = pathData.CellRight();
                string yAx = pathData.GetValueAsString();
                if (yAx.Equals("N/A"))
                {
                    yAxis = null;
                }
                else
                {
                    yAxis = yAx;
                }
            }

            pathData = pathData.CellLeft();
            pathData = wsGeneral.FindCell("Z Axis", pathData);
            if (pathData != null)
            {
                pathData = pathData.CellRight();
                string zAx = pathData.GetValueAsString();
                if (zAx.Equals("N/A"))
                {
                    zAxis = null;
                }
                else
                {
                    zAxis = zAx;
                }
            }

            // Each axis is set to the first available axis whose Name equals the stored name, or
            // to null when there is none. A name that is not in AvailableAxesForPositionChart
            // therefore clears that axis.
            AxisElement axis = groupSettings.AvailableAxesForPositionChart.FirstOrDefault(x => x.Name == xAxis);
            groupSettings.XAxis = axis;

            axis = groupSettings.AvailableAxesForPositionChart.FirstOrDefault(x => x.Name == yAxis);
            groupSettings.YAxis = axis;

            axis = groupSettings.AvailableAxesForPositionChart.FirstOrDefault(x => x.Name == zAxis);
            groupSettings.ZAxis = axis;

            return pathData;
        }

        /// <summary>
        /// Reads table rows starting at the "Row Index" header until column A is empty. Cells are
        /// read positionally from left to right. When column E is not headed "Group", the command
        /// title and start position are read one column earlier (E and F), and two columns earlier
        /// when F is also not headed "Num Of Axes".
        /// </summary>
        private void GetTable(IXLCell cell, TableEditingBaseModel tableModel, PathSimulationViewModel simulationViewModel, ref bool axesNotExists)
        {
            // The header texts decide whether the group flag and axis count columns exist in this
            // file. This lets sheets without those columns still be read.
            bool groupExist = cell.IsRowContainsCell("E", "Group"); //group-flag
            bool axesNumExist = cell.IsRowContainsCell("F", "Num Of Axes"); //axes num

            cell = cell.CellBelow();//first line
            while (true)
            {

                string indexAsString = cell.GetValueAsString();
                // The first empty index cell ends the table. It also ends reading when a command
                // block is followed by an empty row.
                if (String.IsNullOrEmpty(indexAsString))
                {
                    return;
                }

                var newTableRow = new PathSimulationTableRowModel();

                // The row is added before its fields are filled, so a row that fails part way
                // stays in the table when the exception reaches Load.
                tableModel.TableRows.Add(newTableRow);

                int index = cell.GetValueAsInt();
                newTableRow.Index = index;

                IXLCell pathDataCellRight = cell.CellRight();
                string comment = pathDataCellRight.GetValueAsString();
                // The Comment column holds a bool written as "True" or "False". Any other
                // non-empty text makes Convert.ToBoolean throw, and Load's general catch then ends
                // the load.
                newTableRow.Comment = Convert.ToBoolean(comment);

                pathDataCellRight = pathDataCellRight.CellRight();
                string wait = pathDataCellRight.GetValueAsString();
                newTableRow.Wait = Convert.ToBoolean(wait);

                pathDataCellRight = pathDataCellRight.CellRight();
                string target = pathDataCellRight.GetValueAsString();

                bool? isGroup = null;
                int? numOfAxes = null;
                if (groupExist)
                {
                    pathDataCellRight = pathDataCellRight.CellRight();
                    isGroup = pathDataCellRight.GetValueAsBool();
                    if (axesNumExist)
                    {
                        pathDataCellRight = pathDataCellRight.CellRight();
                        // The axis count is read only for group rows. For plain targets numOfAxes
                        // stays null even when the column exists.
                        if (isGroup.HasValue && isGroup.Value)
                        {
                            numOfAxes = pathDataCellRight.GetValueAsInt();
                        }
                    }
                }
                var pathSimulationUtils = new SavePathSimulationUtils();

                // The row's target is resolved by name on the selected Maestro. When it cannot be
                // resolved, the InvalidTarget result sets axesNotExists for the caller, and
                // reading continues.
                var targetModel = pathSimulationUtils.GetTargetByName(target, simulationViewModel.SelectedMaestro, isGroup, numOfAxes);
                if (targetModel is InvalidTarget)
                {
                    axesNotExists = true;
                }

                newTableRow.Target = targetModel;

                pathDataCellRight = pathDataCellRight.CellRight();
                // The command title text is used below only to end a property block early when it
                // is empty. The command itself is chosen from the properties header.
                string commandTitle = pathDataCellRight.GetValueAsString();

                pathDataCellRight = pathDataCellRight.CellRight();

                // With no target, the start position cell is skipped.
                if (targetModel != null)
                {
                    if (targetModel.TargetType == TargetType.Group)
                    {
                        string startPositions = pathDataCellRight.GetValueAsString();
                        // Example: "1.5;x;2" splits into three parts and becomes {1.5, null, 2.0}.
                        // An empty cell gives one null entry.
                        string[] arrPos = startPositions.Split(VALUES_SEPARATOR.ToCharArray()[0]);
                        List<double?> startPoses = new List<double?>();
                        foreach (string pos in arrPos)
                        {
                            double posAsDouble;
                            if (Double.TryParse(pos, out posAsDouble))
                            {
                                startPoses.Add(posAsDouble);
                            }
                            else
                            {
                                startPoses.Add(null);
                            }
                        }

                        newTableRow.StartPositions = startPoses.ToArray();
                    }
                    else
                    {
                        string startPos = pathDataCellRight.GetValueAsString();
                        double pos;
                        // The single start position is parsed as a number. Text that doesn't
                        // parse leaves StartPosition as it was.
                        if (Double.TryParse(startPos, out pos))
                        {
                            newTableRow.StartPosition = pos;
                        }
                    }
                }

                // The row below is either a command properties header or the next table row. A
                // column A without the "Command Properties" text means there is no command block.
                cell = cell.CellBelow();

                //line action

                string motionCommand = cell.GetValueAsString();
                // The row must contain "Command Properties". The text before it is taken as the
                // command's method name and mapped to a command ID.
                if (!String.IsNullOrEmpty(motionCommand) && motionCommand.IndexOf("Command Properties", StringComparison.Ordinal) >= 0)
                {//not empty line for action 
                    int indexOfEndTag = motionCommand.IndexOf("Command Properties", StringComparison.Ordinal);
                    motionCommand = motionCommand.Substring(0, indexOfEndTag);
                    string selectedMotionCommand = simulationViewModel.GetMotionCommandID(motionCommand, newTableRow);
                    newTableRow.SelectedMotionCommand = selectedMotionCommand;
                    // This sets the row's MotionCommand from the selected ID. When no command
                    // results, the method returns: the remaining rows are not read, and this row
                    // is not passed to AddAxisElement.
                    simulationViewModel.SetMotionCommandBySelectedID(newTableRow);

                    if (newTableRow.MotionCommand == null)
                    {
                        return;
                    }

                    while (true)
                    {

                        cell = cell.CellBelow();
                        // Property rows are outlined and the next table row is not, so the first
                        // row with outline level 0 ends the block. The cursor is then already on
                        // the next table row.
                        if (cell.WorksheetRow().OutlineLevel == 0)
                        {
                            //there is no more group, no need to continue reading
                            break;
                        }

                        // Save appends "Array" to array labels, so the text before the first
                        // "Array" is the display name. Example: "PositionArray" gives "Position".
                        string propertyName = cell.GetValueAsString().Split(new[] { "Array" }, StringSplitOptions.None)[0];
                        IPropItem prop = null;
                        foreach (var propItem in newTableRow.MotionCommand.PropertyList)
                        {
                            // Property matching stops at the first property without a display
                            // name. Later properties are not considered.
                            if (propItem.DisplayName == null)
                            {
                                break;
                            }
                            if (propItem.IsPropertyVisible && propItem.DisplayName.Equals(propertyName))
                            {
                                prop = propItem;
                                break;
                            }
                        }

                        if (prop != null)
                        {
                            pathDataCellRight = cell.CellRight();
                            indexAsString = pathDataCellRight.GetValueAsString();
                            // A value containing the separator is read as a double array. Example:
                            // "1;2.5;3" gives {1, 2.5, 3}, and "1;x" gives {1, 0} because a failed
                            // TryParse leaves 0. A one-element array saved as "5" has no separator
                            // and goes to UpdatePropertiesValue.
                            if (indexAsString.Contains(VALUES_SEPARATOR))
                            {
                                string[] values = indexAsString.Split(new string[] { VALUES_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                                double[] valuesAsDoubleCollection = new double[values.Length];
                                for (int i = 0; i < values.Length; i++)
                                {
                                    Double.TryParse(values[i], out valuesAsDoubleCollection[i]);
                                }
                                prop.SetValue(valuesAsDoubleCollection);
                            }
                            else
                            {
                                UpdatePropertiesValue(prop, pathDataCellRight);
                            }

                            // "Execute" ends the block. The cursor moves one more row down, onto
                            // the row after it, which the outer loop reads as the next table row.
                            if (propertyName.Equals("Execute"))
                            {
                                cell = cell.CellBelow();
                                break;
                            }
                            // With an empty command title cell, only the first matched property is
                            // read before the block ends.
                            if (String.IsNullOrEmpty(commandTitle))
                            {
                                break;
                            }
                        }
                    }
                }


                // Called once for each fully read row, after its target and command are set.
                simulationViewModel.AddAxisElement(tableModel, newTableRow);
            }
        }

        /// <summary>
        /// Sets a scalar property from a cell by the first generic argument of the property's
        /// runtime type. Double is read as double; Single is read as a double value; UInt32 and
        /// Byte are read as int. Types whose name contains "Array" are skipped, and enum and list
        /// properties go to UpdatePropertiesEnum. Exceptions are logged and swallowed, so one bad
        /// cell does not stop the load.
        /// </summary>
        private static void UpdatePropertiesValue(IPropItem prop, IXLCell cellNumber)
        {
            try
            {
                Type propType = prop.GetType();
                string propName = propType.Name;
                if (propType.GenericTypeArguments.Length > 0)
                {
                    string fullName = propType.GenericTypeArguments[0].FullName;
                    switch (fullName)
                    {
                        case "System.Double":
                            if (propName.Contains("Array"))//DOubleArray - DisplayName (remove Array)
                            {
                                break;//double array - no reason to convert and load
                            }
                            double valueAsDouble = cellNumber.GetValueAsDouble();
                            prop.SetValue(valueAsDouble);
                            break;
                        case "System.Single":
                            double value = cellNumber.GetValueAsDouble();
                            prop.SetValue(value);
                            break;
                        case "System.UInt32":
                        case "System.Byte":
                            if (propName.Contains("Array"))//UInt32Array - DisplayName (remove Array)
                            {
                                break;//byte array - no reason to convert and load
                            }

                            int valueAsInt = cellNumber.GetValueAsInt();
                            prop.SetValue(valueAsInt);
                            break;
                        default:
                            // Properties of any other kind are only logged, and their value is not
                            // changed here.
                            if (prop.Type.ToString().Equals("Enum") || prop.Type.ToString().Equals("List"))
                            {
                                UpdatePropertiesEnum(prop, cellNumber);
                            }
                            else
                            {
                                Log.Error("Undefined PropItem Type");
                            }

                            break;
                    }
                }
            }
            catch (Exception excep)
            {
                Log.Error(excep);
            }
        }

        /// <summary>
        /// Sets an enum or list-item property from cell text. The ValueType string picks the enum
        /// type to parse. A ListItemModel is built with the cell text as both value and display
        /// name, and its Value is replaced by the parsed enum for the transition mode and buffer
        /// mode properties. Other list property names set no value, and exceptions, including a
        /// failed cast, are logged and swallowed.
        /// </summary>
        private static void UpdatePropertiesEnum(IPropItem prop, IXLCell cellNumber)
        {
            try
            {
                string valueAsString = cellNumber.GetValueAsString();
                switch (prop.ValueType)
                {
                    case "MC_DIRECTION_ENUM":
                        var valueAsMcDirectionEnum = GetValueAsEnum<MC_DIRECTION_ENUM>(valueAsString);
                        prop.SetValue(valueAsMcDirectionEnum);
                        break;
                    case "MC_BUFFERED_MODE_ENUM":
                        var valueAsMcBufferedModeEnum = GetValueAsEnum<MC_BUFFERED_MODE_ENUM>(valueAsString);
                        prop.SetValue(valueAsMcBufferedModeEnum);
                        break;
                    case "MC_COORD_SYSTEM_ENUM":
                        var valueAsMcCoordSystemEnum = GetValueAsEnum<MC_COORD_SYSTEM_ENUM>(valueAsString);
                        prop.SetValue(valueAsMcCoordSystemEnum);
                        break;
                    case "NC_CIRC_MODE_ENUM":
                        var valueAsncCircModeEnum = GetValueAsEnum<NC_CIRC_MODE_ENUM>(valueAsString);
                        prop.SetValue(valueAsncCircModeEnum);
                        break;
                    case "NC_TRANSITION_MODE_ENUM":
                        var valueAsNcTransitionModeEnum = GetValueAsEnum<NC_TRANSITION_MODE_ENUM>(valueAsString);
                        prop.SetValue(valueAsNcTransitionModeEnum);
                        break;
                    case "ListItemModel":
                        var valueAsListItemModel = ((PropItem<ListItemModel>)prop);
                        // Both fields start as the raw text. For the names handled below, Value is
                        // then replaced by the parsed enum.
                        ListItemModel lstItem = new ListItemModel { Value = valueAsString, DisplayName = valueAsString };
                        switch (prop.Name)
                        {
                            case "TransitionModeFull":
                            case "TransitionMode":
                                {
                                    var valueNCTrans = GetValueAsEnum<NC_TRANSITION_MODE_ENUM>(valueAsString);
                                    lstItem.Value = valueNCTrans;
                                    valueAsListItemModel.SetValue(lstItem);
                                    break;
                                }
                            case "BufferMode":
                                {
                                    var valueMCBuff = GetValueAsEnum<MC_BUFFERED_MODE_ENUM>(valueAsString);
                                    lstItem.Value = valueMCBuff;
                                    valueAsListItemModel.SetValue(lstItem);
                                    break;
                                }
                        }
                        break;
                }
            }
            catch (Exception excep)
            {
                Log.Error(excep);
            }
        }

        /// <summary>
        /// Parses an enum member name case-insensitively, and numeric text as well since
        /// Enum.TryParse accepts it. On failure it logs and returns default(T1), the enum value 0,
        /// so a bad cell silently becomes that member.
        /// </summary>
        public static T1 GetValueAsEnum<T1>(string str) where T1 : struct, IConvertible
        {
            T1 value = new T1();
            try
            {
                if (!Enum.TryParse(str, true, out value))
                {
                    Log.Error(String.Format("fail to load  {0}", str));
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return value;
        }
        #endregion Load


    }

}
