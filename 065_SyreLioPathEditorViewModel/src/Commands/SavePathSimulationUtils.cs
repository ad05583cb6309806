/*
 * Saves a path simulation table either as an XML .psx document or, for .xlsx paths, through
 * PathSimulationModel, and reads .psx files back into a table model. Saving builds a
 * Path-Simulation-Settings root that holds Settings, Axis-Collection-Charts-Settings and
 * Table-Rows; each row carries its target, its start position or positions, and its visible motion
 * command properties. Loading parses with DTDs prohibited and validates against a schema kept in
 * resources. It then fills the settings, then the rows, then the axis chart selection. That
 * selection is read last, after every row has been added and passed to AddAxisElement, because
 * selected axes are matched against the table's AxesList. Validation messages are gathered in an
 * instance field between the Validate call and the check that follows it, so one instance should
 * validate only one document at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.TableEditor;
using SyreLio.ErrorProcessing;
using SyreLio.GmasScriptManager.Command.FileCommands;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.Main.Model;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.Model.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    /// <summary>
    /// Keeps no state between calls apart from the validation message buffer and the silent-mode
    /// flag that ValidateXMLFile passes on.
    /// </summary>
    public class SavePathSimulationUtils
    {
        /// <summary>
        /// Holds the schema validation messages, one per line. It is recreated at the start of
        /// every ValidateXMLFile call, so messages from an earlier file do not carry over.
        /// </summary>
        private StringBuilder _validationErrors;
        /// <summary>
        /// Passed to ShowErrorMessage together with the validation messages.
        /// </summary>
        private bool _errorsSilentMode;
        private static readonly ILog log = LogManager.GetLogger(typeof(SavePathSimulationUtils));

        /// <summary>
        /// Chooses the target path and saves the table, then marks the table clean only if the save
        /// succeeded. The path is returned even when the save failed. Example: a table named Axis1
        /// with no FilePath and a LoadSavePath of Sims gives Sims\Axis1.psx.
        /// </summary>
        public string SavePathSimulationTable(PathEditorToolViewModel toolModel, TableEditingBaseModel table)
        {
            var filePath = string.Empty;
            // A table that has never been saved gets its name plus .psx in the settings folder.
            // Otherwise it is saved back to its own file, whatever that file's extension is.
            if (string.IsNullOrEmpty(table.FilePath))
            {
                filePath = Path.Combine(toolModel.SettingsModel.LoadSavePath, table.Name + ".psx");
            }
            else
            {
                filePath = table.FilePath;
            }

            bool isSave;
            // This extension test ignores case, as the .psx check in SavePathSimulationFile does.
            if (string.Equals(Path.GetExtension(filePath), ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                // SaveXlsx sets error to null on every path, so this branch counts as saved unless
                // an exception escapes from it.
                string error;
                SaveXlsx(filePath, toolModel, out error);
                isSave = string.IsNullOrEmpty(error);
            }
            else
            {
                // Every other extension goes to the .psx writer, which rejects any name not ending
                // in .psx and returns false for it.
                isSave = SavePathSimulationFile(table, filePath);
            }            
            
            // FilePath and IsDirty change only after a successful write. A failed save leaves the
            // table dirty and still pointing at its old path.
            if (isSave)
            {
                table.FilePath = filePath;
                table.IsDirty = false;
            }

            return filePath;
        }

        /// <summary>
        /// Checks the path and its extension, builds the XML in memory through SavePsx, and writes
        /// the file only if that build finished. Returns false for a null table, an empty path, a
        /// wrong extension, or any exception from the build or the write.
        /// </summary>
        public bool SavePathSimulationFile(TableEditingBaseModel tableEditingBaseModel, string path)
        {
            if (string.IsNullOrEmpty(path) || tableEditingBaseModel == null)
            {
                log.Error("The file path is empty");
                return false;
            }

            var fileExtention = Path.GetExtension(path);

            // The extension is lower-cased before the comparison, so .PSX and .Psx also pass. A
            // path with no extension fails here.
            if (string.IsNullOrEmpty(fileExtention) || fileExtention.ToLower().Equals(".psx") == false)
            {
                log.Error("The file suffix path isn't match");
                return false;
            }

            try
            {
                XDocument doc = new XDocument();
                var isDocSerilized = false;
                isDocSerilized = SavePsx(tableEditingBaseModel, doc);

                // SavePsx catches its own exceptions and returns false, so a partly built document
                // is never written to disk.
                if (isDocSerilized)
                {
                    doc.Save(path);
                }

                return isDocSerilized;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Can't save file {0} : {1}", path, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Fills an empty document with the XML declaration and the root element, then appends
        /// Settings, Axis-Collection-Charts-Settings and Table-Rows in that order. If any step
        /// throws, it returns false and the document may be left half filled.
        /// </summary>
        private bool SavePsx(TableEditingBaseModel tableModel, XDocument doc)
        {
            try
            {
                doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
                var pathSimulationSettingsEl = new XElement("Path-Simulation-Settings");
                doc.Add(pathSimulationSettingsEl);
                // Declares the xsi prefix on the root, so that the nil attribute on an empty start
                // position is written as xsi:nil.
                doc.Root.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsi.ToString()));

                var tableSettings = SerilizeSettingsProperties(tableModel.Settings);
                var axisCollectionCharts = SerilizeAxisCollectionChartSettings(tableModel.AxisCollectionRecorderData.GroupSettings, tableModel);

                pathSimulationSettingsEl.Add(tableSettings, axisCollectionCharts);

                var tableRowsEl = new XElement("Table-Rows");
                // Each row is cast to PathSimulationTableRowModel. A row of any other type throws,
                // and the whole save then returns false.
                foreach (PathSimulationTableRowModel row in tableModel.TableRows)
                {
                    var tableRowEl = new XElement("Row",
                        new XAttribute("Index", row.Index),
                        new XElement("Comment", row.Comment),
                        new XElement("Wait", row.Wait));

                    // For an invalid target the name comes from its SourceName rather than from
                    // Name, so the row keeps the name it was given when the table was loaded.
                    string targetName = row.IsInValidTarget ? (row.Target as InvalidTarget).SourceName : row.Target.Name;
                    var targetEl = new XElement("Target", targetName, new XAttribute("Is-Group", row.IsGroupTarget));
                    // Num-Of-Axes is written only for groups. On load, GetTargetByName compares it
                    // with the axis count of the matching group.
                    if (row.IsGroupTarget == true)
                    {
                        targetEl.Add(new XAttribute("Num-Of-Axes", row.NumOfAxes));
                    }

                    tableRowEl.Add(targetEl);

                    tableRowsEl.Add(tableRowEl);
                    // Groups store an array of start positions and single axes store one value.
                    // The two different element names let GetTable tell the cases apart on load.
                    if (row.IsGroupTarget == true)
                    {
                        if (row.StartPositions != null)
                        {
                            // The array is serialized by its runtime type; GetTable later reads
                            // the first child back as double?[].
                            tableRowEl.Add(new XElement("Start-Positions", row.StartPositions.ToXElement(row.StartPositions.GetType())));
                        }
                    }
                    else
                    {
                        XElement startPositionEl = new XElement("Start-Position", row.StartPosition);
                        // A null start position becomes an empty element marked xsi:nil="true". On
                        // load, GetTable assigns StartPosition only when the element's text parses
                        // as a number.
                        if (row.StartPosition == null)
                        {
                            startPositionEl.Add(new XAttribute(xsi+"nil", true));
                        }
                        tableRowEl.Add(startPositionEl);
                    }
                    
                    // SerializeMotionCommand returns null for a row without a command, and
                    // XElement.Add ignores null content, so such a row simply has no
                    // Motion-Command element.
                    tableRowEl.Add(SerializeMotionCommand(row.MotionCommand));
                }
                pathSimulationSettingsEl.Add(tableRowsEl);

                return true;
            }
            catch (Exception ex)
            {
                log.Error("Save .psx file failed, ", ex);
                return false;
            }
        }
               
        /// <summary>
        /// Cycle-Time is written only when the target's cycle time is not in use, which matches
        /// ExtractSettingsProperties reading it only in that case. The cast assumes path simulation
        /// settings; any other settings type makes the save fail through the catch in SavePsx.
        /// </summary>
        private XElement SerilizeSettingsProperties(GeneralSettingsModel generalSettings)
        {
            var generalSettingsEl = new XElement("Settings");
            PathSimulGeneralSettingsModel generalModel = generalSettings as PathSimulGeneralSettingsModel;
            generalSettingsEl.Add(new XElement("Use-Target-Cycle-Time", generalModel.UseTargetCycleTime));
            if (generalModel.UseTargetCycleTime == false)
            {
                generalSettingsEl.Add(new XElement("Cycle-Time", generalModel.CycleTime));
            }
            // The resolution is stored as its selection index, not as the resolution value itself.
            generalSettingsEl.Add(new XElement("Resolution", generalModel.SelectedResolutionIndex));
            generalSettingsEl.Add(new XElement("Default-Limits", generalModel.UseDefaultLimits));
            generalSettingsEl.Add(new XElement("Show-Upper-Limits", generalSettings.ShowUpperLimits));
            generalSettingsEl.Add(new XElement("Take-Limits-From-File-Path", generalModel.TakeLimitsFromFilePath));

            return generalSettingsEl;
        }

        /// <summary>
        /// Lists only those selected axes that IsAxisInUsedInTable accepts for this table, so other
        /// selections are dropped from the file. The position chart settings sit beside the axis
        /// list inside the same parent element.
        /// </summary>
        private XElement SerilizeAxisCollectionChartSettings(GroupSettingsModel groupSettings, TableEditingBaseModel tableModel)
        {            
            var axesEl = new XElement("Selected-Axes");
            XElement positionChartSettingEl = SerilizePositionChartSettings(groupSettings);
            var axisCollectionChartsSettingEl = new XElement("Axis-Collection-Charts-Settings", axesEl, positionChartSettingEl);

            PathSimulationUtils pathSimulationUtils = new PathSimulationUtils();
            foreach (AxisElement axis in groupSettings.SelectedAxes)
            {
                if (pathSimulationUtils.IsAxisInUsedInTable(axis, tableModel))
                {
                    // Is-Group is kept so that an axis and a group with the same name can be told
                    // apart on load.
                    axesEl.Add(new XElement("Axis-Name", new XAttribute("Is-Group", axis.IsGroup), axis.Name));
                }
            }

            return axisCollectionChartsSettingEl;
        }

        /// <summary>
        /// Wraps the position chart settings of one group's recorder data together with the
        /// vector's axis name and its projection flag.
        /// </summary>
        private XElement SerilizeVectorChartSettings(GroupRecorderData groupRecorderData)
        {            
            XElement positionChartSettingEl = SerilizePositionChartSettings(groupRecorderData.GroupSettings);
            var vectorChartsSettingsElChild = new XElement("Vector-Charts-Settings",
                                                    new XElement("Vector-Name", groupRecorderData.Axis.Name),
                                                    new XElement("Show-Vector-Projections", groupRecorderData.ShowVectorProjections),
                                                    positionChartSettingEl);
            return vectorChartsSettingsElChild;
        }

        /// <summary>
        /// An axis that is not set is written as an empty element rather than left out, because
        /// ExtractPositionChartSettingsProperties reads all three of these elements without
        /// checking for them.
        /// </summary>
        private XElement SerilizePositionChartSettings(GroupSettingsModel groupSettings)
        {            
            var positionChartSettingsEl = new XElement("Position-Chart-Settings",
                                                    new XElement("Chart-Dimension", groupSettings.ChartDimension),
                                                    new XElement("X-Axis", groupSettings.XAxis == null ? null : groupSettings.XAxis.Name),
                                                    new XElement("Y-Axis", groupSettings.YAxis == null ? null : groupSettings.YAxis.Name),
                                                    new XElement("Z-Axis", groupSettings.ZAxis == null ? null : groupSettings.ZAxis.Name));

            return positionChartSettingsEl;
        }

        /// <summary>
        /// Writes the command ID, then every visible property whose value is not null, each as a
        /// Prop-Item named after the property with its value serialized by runtime type. Hidden and
        /// null properties are left out, so on load SetPropItem is never called for them.
        /// </summary>
        private XElement SerializeMotionCommand(FunctionBlockCommand functionBlockCommand)
        {
            if (functionBlockCommand != null)
            {
                var motionCommandEl = new XElement("Motion-Command");
                motionCommandEl.Add(new XAttribute("ID", functionBlockCommand.ID));

                foreach (IPropItem prop in functionBlockCommand.PropertyList)
                {
                    if (prop.IsPropertyVisible)
                    {
                        var value = prop.GetValue();
                        if (value != null)
                        {
                            motionCommandEl.Add(new XElement("Prop-Item",
                                                                new XAttribute("Name", prop.Name),
                                                                value.ToXElement(value.GetType())));
                        }
                    }
                }

                return motionCommandEl;
            }
            return null;            
        }

        /// <summary>
        /// Writes only when the tool model and its Model exist and the name ends in .xlsx, in any
        /// case. Otherwise nothing is written. In both cases error comes back null.
        /// </summary>
        public void SaveXlsx(string fileName, PathEditorToolViewModel toolModel, out string error)
        {
            if (toolModel != null && toolModel.Model != null && string.Equals(System.IO.Path.GetExtension(fileName), ".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                PathSimulationModel pathSimulation = new PathSimulationModel();
                pathSimulation.Save(fileName, toolModel);
            }
            error = null;
        }

        /// <summary>
        /// Returns null when the file is missing, fails schema validation, fails the header check,
        /// or throws during loading. An exception while reading or validating is logged and also
        /// shown as an illegal-format message. An exception inside the table load is only logged,
        /// in LoadPathSimulationTableModel. axesNotExists comes back true when any row's target
        /// could not be matched.
        /// </summary>
        public TableEditingBaseModel LoadPathSimulationFile(string path, TargetModel gmasTarget, PathSimulationViewModel simulationViewModel, out bool axesNotExists)
        {
            axesNotExists = false;
            if (string.IsNullOrEmpty(path) || System.IO.File.Exists(path) == false)
            {
                return null;
            }

            try
            {
                // DTDs are refused and no resolver is set, so loading never fetches external
                // entities. The indentation that Save writes is skipped, so the readers below
                // meet only elements among the nodes they walk.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                XDocument doc;
                using (var reader = XmlReader.Create(path, readerSettings))
                {
                    doc = XDocument.Load(reader);
                }

                // The table model is created only after validation passes. A model left partly
                // filled by a failed load is discarded, because null is returned in its place.
                if (ValidateXMLFile(doc))
                {
                    PathSimulTableEditingModel tableModel = new PathSimulTableEditingModel();
                    if (LoadPathSimulationTableModel(gmasTarget, simulationViewModel, tableModel, doc, "Path-Simulation-Settings", out axesNotExists))
                    {
                        return tableModel;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Path Simulation: Failed opening - the illegal Path Simulation file {0}\the Message: {1}", path, ex.Message));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.IllegalFileFormatError, true, "LoadFile");
                return null;
            }
        }

        /// <summary>
        /// Compiles the schema text into a new schema set on every call and validates the whole
        /// document, collecting every message instead of stopping at the first one. Any message,
        /// whether a warning or an error, fails the file.
        /// </summary>
        private bool ValidateXMLFile(XDocument doc)
        {
            _validationErrors = new StringBuilder();
            var schemas = new XmlSchemaSet();
                        
            string schemaXml = Resources.PathSimulation;

            schemas.Add(string.Empty, XmlReader.Create(new StringReader(schemaXml)));
            // Turns off the Unique Particle Attribution check, so the schema still compiles if its
            // content models are ambiguous.
            schemas.CompilationSettings.EnableUpaCheck = false;
              
            doc.Validate(schemas, (o, e) =>
                {
                    _validationErrors.AppendFormat("{0}\n", e.Message);
                });

            if (_validationErrors.Length > 0)
            {
                // All collected messages are shown together in a single error message, one per
                // line.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.XmlValidationError, true, "XmlValidation", _errorsSilentMode, _validationErrors.ToString());
                return false;
            }            

            return true;
        }

        /// <summary>
        /// Checks that the root has the expected header, then fills the settings, the rows and the
        /// axis chart selection, in that order. Any exception is logged and turned into false, and
        /// the model may then be left partly filled.
        /// </summary>
        private bool LoadPathSimulationTableModel(TargetModel gmasTarget, PathSimulationViewModel simulationViewModel, TableEditingBaseModel tableEditing, XDocument doc, string header, out bool axesNotExists)
        {
            axesNotExists = false;
            if (tableEditing == null || doc == null)
            {
                return false;
            }

            try
            {
                // A document has at most one root element, so this compares the root's name. Last
                // throws on a document with no root, and the catch below turns that into false.
                if (doc.Elements().Last().Name != header)
                {
                    return false;
                }

                var root = doc.Element(header);

                // ExtractSettingsProperties creates a new PathSimulGeneralSettingsModel first if
                // the table has no settings yet.
                ExtractSettingsProperties(root.Element("Settings"), tableEditing);

                XElement tableRows = root.Element("Table-Rows");
                GetTable(gmasTarget, simulationViewModel, tableEditing, out axesNotExists, tableRows);

                // Read after the rows so that the saved axis names can be matched against the
                // table's AxesList.
                ExtractAxisCollectionChartsProperties(root.Element("Axis-Collection-Charts-Settings"), tableEditing);
            }
            catch (System.Exception ex)
            {
                log.Error("Path Simulation: Failed opening - the illegal Path Simulation file", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one row for each child of Table-Rows, in file order, and appends each row to the
        /// table before passing it to AddAxisElement. Every child is treated as a Row element.
        /// Index, Wait and Target must be present, or parsing throws and the whole load fails.
        /// </summary>
        private void GetTable(TargetModel gmasTarget, PathSimulationViewModel simulationViewModel, TableEditingBaseModel tableEditing, out bool axesNotExists, XElement tableRows)
        {
            axesNotExists = false;

            foreach (var item in tableRows.Nodes())
            {
                var rowEl = item as XElement;

                var row = new PathSimulationTableRowModel();

                // Index is taken from the file as written; it is not renumbered from the row's
                // position in the list.
                row.Index = int.Parse(rowEl.Attribute("Index").Value);
                row.Wait = bool.Parse(rowEl.Element("Wait").Value);

                var targetEl = rowEl.Element("Target");
                // Is-Group and Num-Of-Axes are optional. A null value tells GetTargetByName to
                // skip the matching check.
                bool? isGroup = null;
                var isGroupAttr = targetEl.Attribute("Is-Group");
                if (isGroupAttr != null)
                {
                    isGroup = bool.Parse(isGroupAttr.Value);
                }

                int? numOfAxes = null;
                isGroupAttr = targetEl.Attribute("Num-Of-Axes");
                if (isGroupAttr != null)
                {
                    numOfAxes = System.Int32.Parse(isGroupAttr.Value);
                }    
                // The Target element's text is the target name. An empty name gives a null target
                // when gmasTarget is supplied.
                row.Target = GetTargetByName(targetEl.Value, gmasTarget, isGroup, numOfAxes);

                // Any unmatched row sets the flag, and once it is true it stays true for all
                // remaining rows.
                if (row.Target is InvalidTarget)
                {
                    axesNotExists = true;
                }

                if (rowEl.Element("Comment") != null)
                {
                    // Comment holds a bool; bool.Parse accepts True or False in any letter case.
                    row.Comment = bool.Parse(rowEl.Element("Comment").Value);
                }

                var startPositionEl = rowEl.Element("Start-Position");
                if(startPositionEl != null)
                {
                    double parsed;
                    // Text that fails TryParseDouble leaves StartPosition unassigned instead of
                    // throwing.
                    if (StringHelper.TryParseDouble(startPositionEl.Value, out parsed) == true)
                    {
                        row.StartPosition = parsed;
                    }
                }

                var startPositionsEl = rowEl.Element("Start-Positions");
                if(startPositionsEl != null)
                {
                    // The first child holds the serialized array. It is read back as double?[] and
                    // copied into a new array.
                    var startPositions = (startPositionsEl.Nodes().First() as XElement).FromXElement(typeof(double?[])) as Array;
                    row.StartPositions = startPositions.Cast<double?>().ToArray();
                }               

                // A row with a null target gets no motion command, but it is still added to the
                // table.
                if (row.Target != null)
                {                                        
                    ExtractMotionCommand(simulationViewModel, row, rowEl.Element("Motion-Command"));
                }

                tableEditing.TableRows.Add(row);
                simulationViewModel.AddAxisElement(tableEditing, row);
            }
        }

        /// <summary>
        /// Searches the Maestro children of gmasTarget for one whose type fits isGroup and whose
        /// name matches exactly, case-sensitively. If no name matches, or gmasTarget is null, an
        /// InvalidTarget placeholder is returned. The same happens when a matching group's axis
        /// count differs from numOfAxes. Example: isGroup true, numOfAxes 3, and a matching group
        /// with 2 axes gives an InvalidTarget with NumOfAxes 3.
        /// </summary>
        internal TargetModel GetTargetByName(string name, TargetModel gmasTarget, bool? isGroup, int? numOfAxes)
        {
            if (gmasTarget != null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }

                var children = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroChildren(gmasTarget.Name, ref children);

                foreach (TargetModel child in children)
                {
                    // Matching rule: a non-group row matches network drive axes, a group
                    // row matches only group targets, and a row with no Is-Group attribute matches
                    // any of the three.
                    if((isGroup != null && ((isGroup == false && (child.TargetType == TargetType.DriveNGGMASNetwork || child.TargetType == Target.Model.TargetType.DriveSimpleIQGMASNetwork))
                                           || (isGroup == true && (child.TargetType == Target.Model.TargetType.Group))))  
                      || (isGroup == null && (child.TargetType == Target.Model.TargetType.DriveNGGMASNetwork || child.TargetType == Target.Model.TargetType.DriveSimpleIQGMASNetwork || child.TargetType == Target.Model.TargetType.Group)))                     
                    {
                        if (child.Name.Equals(name))
                        {                            
                            if (isGroup != null && (bool)isGroup == true)
                            {
                                if (numOfAxes != null && (int)numOfAxes != ((child as GMASGroupTargetModel).Axes).Count)
                                {
                                    // This is break rather than continue: after a name match with
                                    // the wrong axis count, no later child is tried.
                                    break;
                                }                                
                                return child;                                                                    
                            }
                            // Non-group rows and rows without Is-Group return on the first name
                            // match, with no axis count check.
                            return child;
                        }
                    }
                }
            }

            // The placeholder keeps the requested name, group flag and axis count, using 0 when
            // numOfAxes is absent.
            return new InvalidTarget(name, (isGroup!= null && (bool)isGroup), gmasTarget) { NumOfAxes = numOfAxes != null ? (int)numOfAxes : 0 };
        }

        /// <summary>
        /// Selects the command by the stored ID, then restores each saved Prop-Item into the
        /// property of the same name. Names that the command's property list does not contain are
        /// skipped. It returns null on every path; its effect is on the row.
        /// </summary>
        private FunctionBlockCommand ExtractMotionCommand(PathSimulationViewModel viewModel, PathSimulationTableRowModel row, XElement motionCommandNode)
        {            
            if (motionCommandNode != null && row != null)
            {
                row.SelectedMotionCommand = motionCommandNode.Attribute("ID").Value;

                // If row.MotionCommand is null after this call, the saved properties are ignored.
                viewModel.SetMotionCommandBySelectedID(row);

                if (row.MotionCommand != null)
                {
                    Array value = null;
                    var loadPropItemsUtils = new LoadPropItemsUtils();
                    foreach (var node in motionCommandNode.Nodes())
                    {
                        var nodeEl = node as XElement;
                        var prop = row.MotionCommand.PropertyList[nodeEl.Attribute("Name").Value] as IPropItem;
                        value = null;
                        if (prop != null)
                        {
                            var propItemValue = prop.GetValue();
                            // For array properties the element type is taken from the first item
                            // of the current value, and the saved array is decoded as double[] or
                            // float[]. An empty current array, or any other element type, leaves
                            // value null for SetPropItem.
                            if (propItemValue != null && propItemValue.GetType().IsArray)
                            {
                                Type propType = null;
                                var valueArray = prop.GetValue() as Array;
                                if (valueArray.Length > 0)
                                {
                                    propType = valueArray.GetValue(0).GetType();
                                    if (propType == typeof(double))
                                    {
                                        value = (nodeEl.Nodes().First() as XElement).FromXElement(typeof(double[])) as Array;
                                    }

                                    if (propType == typeof(System.Single))
                                    {
                                        value = (nodeEl.Nodes().First() as XElement).FromXElement(typeof(System.Single[])) as Array;
                                    }
                                }
                            }
                            // The element name passed here is Prop-Item for files written by
                            // SerializeMotionCommand.
                            loadPropItemsUtils.SetPropItem(prop, nodeEl.Value, nodeEl.Name.ToString(), value);
                        }
                    }                    
                }
            }                       

            return null;
        }

        /// <summary>
        /// Each optional element overrides the current setting only when it is present, so an
        /// absent element keeps the model's existing value. Show-Upper-Limits is required: if it is
        /// missing, reading it throws and the load fails.
        /// </summary>
        private void ExtractSettingsProperties(XElement generalSettingsEl, TableEditingBaseModel tableEditingBaseModel)
        {
            if (tableEditingBaseModel.Settings == null)
            {
                tableEditingBaseModel.Settings = new PathSimulGeneralSettingsModel();
            }

            PathSimulGeneralSettingsModel settings = tableEditingBaseModel.Settings as PathSimulGeneralSettingsModel;

            var cycleTimeEl = generalSettingsEl.Element("Use-Target-Cycle-Time");
            if (cycleTimeEl != null)
            {
                settings.UseTargetCycleTime = Convert.ToBoolean(cycleTimeEl.Value);
            }

            // Cycle-Time is read only when the target cycle time is off, as on save.
            // Convert.ToUInt32 throws on negative or non-numeric text.
            if (settings.UseTargetCycleTime == false)
            {
                cycleTimeEl = generalSettingsEl.Element("Cycle-Time");
                if (cycleTimeEl != null)
                {
                    settings.CycleTime = Convert.ToUInt32(cycleTimeEl.Value);
                }
            }

            cycleTimeEl = generalSettingsEl.Element("Resolution");
            if (cycleTimeEl != null)
            {
                settings.SelectedResolutionIndex = Convert.ToInt32(cycleTimeEl.Value);
            }

            settings.ShowUpperLimits = Convert.ToBoolean(generalSettingsEl.Element("Show-Upper-Limits").Value);

            cycleTimeEl = generalSettingsEl.Element("Default-Limits");
            if (cycleTimeEl != null)
            {                
                settings.UseDefaultLimits = Convert.ToBoolean(cycleTimeEl.Value);
            }

            cycleTimeEl = generalSettingsEl.Element("Take-Limits-From-File-Path");
            if (cycleTimeEl != null)
            {                
                settings.TakeLimitsFromFilePath = cycleTimeEl.Value;
            }
        }

        /// <summary>
        /// Rebuilds the selected axes from the file, keeping only names found in the table's
        /// AxesList. When an Is-Group flag is given, it must match as well. Does nothing when the
        /// table has no recorder data or the element is absent. If the element is present,
        /// Selected-Axes must be present too.
        /// </summary>
        private void ExtractAxisCollectionChartsProperties(XElement axisCollectionChartsEl, TableEditingBaseModel tableModel)
        {            
            if(tableModel.AxisCollectionRecorderData != null && axisCollectionChartsEl != null)
            {
                GroupSettingsModel settings = tableModel.AxisCollectionRecorderData.GroupSettings;
                var selectedAxesEl = axisCollectionChartsEl.Element("Selected-Axes");

                settings.SelectedAxes.Clear();
                AxisElement axis;
                foreach (var item in selectedAxesEl.Nodes())
                {
                    XElement axisEl = item as XElement;
                    var isGroup = axisEl.Attribute("Is-Group");
                    axis = tableModel.AxesList.FirstOrDefault(x => x.Name == axisEl.Value && (isGroup == null || (x.IsGroup == Boolean.Parse(isGroup.Value))));

                    if (axis != null)
                    {
                        settings.SelectedAxes.Add(axis);
                    }
                }

                // SelectAll becomes true when every listed axis is selected and null otherwise.
                // Example: 4 axes with 3 matched names gives null. An empty AxesList with no
                // matches counts as all selected, since 0 equals 0.
                if (settings.SelectedAxes.Count == tableModel.AxesList.Count)
                {
                    settings.SelectAll = true;
                }
                else
                {
                    settings.SelectAll = null;
                }

                ExtractPositionChartSettingsProperties(axisCollectionChartsEl.Element("Position-Chart-Settings"), settings);
            }          
        }

        /// <summary>
        /// Chart-Dimension must parse as a DimensionsEnum member, or the load fails. Each of the X,
        /// Y and Z axes is matched by name against AvailableAxesForPositionChart, and a name that
        /// is not found sets that axis to null.
        /// </summary>
        private void ExtractPositionChartSettingsProperties(XElement positionChartSettingsEl, GroupSettingsModel groupSettings)
        {            
            groupSettings.ChartDimension = (DimensionsEnum)Enum.Parse(typeof(DimensionsEnum), positionChartSettingsEl.Element("Chart-Dimension").Value);

            groupSettings.XAxis = groupSettings.AvailableAxesForPositionChart.FirstOrDefault(a => a.Name == positionChartSettingsEl.Element("X-Axis").Value);
            groupSettings.YAxis = groupSettings.AvailableAxesForPositionChart.FirstOrDefault(a => a.Name == positionChartSettingsEl.Element("Y-Axis").Value);
            groupSettings.ZAxis = groupSettings.AvailableAxesForPositionChart.FirstOrDefault(a => a.Name == positionChartSettingsEl.Element("Z-Axis").Value);
        }        
    }
}
