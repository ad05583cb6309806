/*
 * Writes a set of drive ECAM tables to an XML file and reads such a file back into the current
 * sheet, on top of the loading sequence in XmlSerializer. Save builds one document under a root
 * element in this order: a header holding the table count, one CATEGORY per table whose Curve_Data
 * resource lists one comma-separated Data element per designed row, a Table-Data element with the
 * master and slave points of each raw table, and an EAS-Activation-Settings block. On load the
 * overrides read these parts back. LoadTables fills tables by number in document order, while
 * LoadRawTableData and LoadSettings find tables by name, so those tables must already exist in the
 * current sheet when they run. The element names written here are the ones the load methods look
 * up, so a rename has to be made on both sides.
 */
using Common.Logging;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.XML;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.View.Model.TableEditor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SyreLio.ECAMTableEditor.Model.Data;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    /// <summary>
    /// Serializer for Drive Multy Table view
    /// </summary>
	public class ECAMDriveMultyTableSerializer : XmlSerializer
    {
        #region Consts
        /// <summary>
        /// Logger to store logs.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ECAMDriveMultyTableSerializer));
        #endregion Consts

        #region Methods

        /// <summary>
        /// Save serializer
        /// </summary>
        public override bool Save(string path, ECAMMultiTablesModel multiTables)
        {
            log.Info(SerializationUtils.GetSaveStringInfo(path));

            bool result = false;

            try
            {
                // The sheet name comes from the file name without its extension, so "press.xml"
                // gives "press". It is set before anything is written, so it stays changed even
                // when the save fails.
                multiTables.Name = Path.GetFileNameWithoutExtension(path);                    
                // This count bounds both per-table loops below. It is also written as the Tables
                // header value, which loading reads back to decide whether any tables are created.
                int tablesCount = GetTableCount(multiTables);
                XDocument doc = new XDocument();
                doc.Declaration = new XDeclaration("1.0", "utf-8", "");
                XElement root = new XElement("root");
                XNamespace schemaNamespace = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
                // The root declares the XML Schema instance namespace under the xsi prefix and
                // names a schema file through xsi:noNamespaceSchemaLocation.
                root.Add(new XAttribute(XNamespace.Xmlns + "xsi", schemaNamespace));
                root.Add(new XAttribute(schemaNamespace + "noNamespaceSchemaLocation", "proposed.xsd"));
                doc.AddFirst(root);
                // preamble
                XElement fileDesc = new XElement("FILE_DESCRIPTION");
                fileDesc.Add(new XAttribute("NAME", "EAS to Drive ECAM XML data"));
                fileDesc.Add(new XAttribute("VERSION", "EASII Version 2.2 and above"));

                XElement category = new XElement("CATEGORY");
                category.Add(new XAttribute("NAME", "ECAM General data"));

                // The ECAM_Header resource carries the Tables element. XmlSerializer.GetTableCount
                // reads the first Tables element anywhere in the document, so this one has to come
                // before any other element with that name.
                XElement ecamHeader = new XElement("RESOURCES");
                ecamHeader.Add(new XAttribute("NAME", "ECAM_Header"));
                ecamHeader.Add(new XElement("Version", "1.0"));
                ecamHeader.Add(new XElement("dimension", "1"));
                ecamHeader.Add(new XElement("Tables", tablesCount));
                category.Add(ecamHeader);

                root.Add(fileDesc);
                root.Add(category);
                                              
                // Tables that are not DriveECAMTableModel get no CATEGORY. LoadTables assigns
                // Curve_Data blocks to table numbers 1, 2, ... in document order, so a skipped
                // table shifts the blocks that follow it onto lower numbers.
                for (int i = 0; i < tablesCount; i++)
                {
                    DriveECAMTableModel table = multiTables.Tables[i] as DriveECAMTableModel;
                    if (table != null)
                    {
                        XElement tableCategory = GetTableCategory(table);
                        root.Add(tableCategory);
                    }
                }

                for (int i = 0; i < tablesCount; i++)
                {
                    DriveECAMTableModel table = multiTables.Tables[i] as DriveECAMTableModel;
                    // Raw point data is only written for tables with more than one raw row. A
                    // table with zero or one raw row gets no Table-Data element, and
                    // LoadRawTableData then leaves its raw model untouched.
                    if ((table != null) && (table.RawDataModel != null) && (table.RawDataModel.TableRows != null) && (table.RawDataModel.TableRows.Count>1))
                    {
                        var tableData = GetTableData(table);
                        if (tableData != null)
                        {
                            root.Add(tableData);
                        }
                    }
                }
               
                // Activation settings are added as a direct child of root, which is the only place
                // LoadActivationSettings looks for them.
                XElement settings = GetEAS_ActivationSettingsElement(multiTables);
                root.Add(settings);

                // FilePath and IsDirty change only after doc.Save returns, so a failed write
                // leaves the model marked as unsaved.
                doc.Save(path);                               
                multiTables.FilePath = path;
                multiTables.IsDirty = false;

                result = true;
            }
            catch (Exception ex)
            {
                // Any exception from building or writing the document is reported through the
                // error service, and the method returns false.
                result = false;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Serialization, true, "SaveFile", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Load tables from doc
        /// </summary>
        protected override ECAMTableModel LoadTables(XDocument doc, ECAMMultiTablesModel multiTableModel)
        {
            // Each RESOURCES element named Curve_Data describes one table. Reading
            // Attribute("NAME").Value throws for any RESOURCES element that has no NAME attribute.
            var resources = doc.Descendants("RESOURCES").Where(t => t.Attribute("NAME").Value == "Curve_Data");
            int tableIndex = 1; // count a table from 1 not 0
            foreach (XElement resource in resources)
            {
                // The table name comes from the enclosing CATEGORY, which matches the layout
                // GetTableCategory writes.
                string tableName = resource.Parent.Attribute("NAME").Value;
                int fixedGap = XmlUtils.GetElementIntValue(resource, "fixed_gap", -1);
                int numberVal = XmlUtils.GetElementIntValue(resource, "Number_Vals", -1);
                int numberData = XmlUtils.GetElementIntValue(resource, "Number_Data", -1);  // Number of points

                DriveECAMTableModel tableModel = null;
                ECAMTableModel model;

                // tableModel is always null at this point, so each Curve_Data block takes the next
                // table by number: the first block goes to table 1, the second to table 2, and so
                // on. The CATEGORY name then replaces that table's name. If the numbered table is
                // not a DriveECAMTableModel, the cast gives null and setting Name throws.
                if (tableModel == null)
                {
                    model = multiTableModel.GetTableByNumber(tableIndex++);
                    tableModel = model as DriveECAMTableModel;
                    tableModel.Name = tableName;
                }

                List<string> lines = new List<string>();
                var settings = tableModel.Settings;
                var datas = resource.Elements("Data");
                foreach (var data in datas)
                {
                    double masterPos;
                    double slavePos;
                    int curve_style;
                    UInt32 phasePitch;
                    // ReadTableCurveData either returns true or throws, so one bad Data element
                    // aborts the whole load through the caller's catch.
                    if (ReadTableCurveData(data, out masterPos, out slavePos, out curve_style, out phasePitch))
                    {
                        // Each row becomes a tab-led line of six fields, with the fourth and fifth
                        // fixed at 0. For example, master 10, slave 20, style 1 and pitch 5 give
                        // "\t10\t20\t1\t0\t0\t5". The doubles are formatted with the current
                        // culture here, while the file itself uses the invariant culture.
                        lines.Add(string.Format("\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}", masterPos.ToString(), slavePos.ToString(), curve_style.ToString(), 0, 0, phasePitch));
                    }
                }

                if ((tableModel != null) && (tableModel.DataModel != null))
                {
                    var dataModel = tableModel.DataModel as DriveECAMTableDataModel;
                    if(dataModel!=null)
                    {
                        // All rows of the table are added in one call, and FixRowsIndexCount runs
                        // only after that addition.
                        dataModel.AddRowsWithDataFromFile(lines.ToArray());
                        dataModel.FixRowsIndexCount();
                    }
                    
                    // Clearing the undo stack after filling the rows means the loaded rows are not
                    // offered as undoable steps.
                    if (tableModel.DataModel.UndoModel != null)
                    {
                        // Clean undo
                        tableModel.DataModel.UndoModel.ClearUndoStack();
                    }
                }
            }

            // The method always returns null; its result is the filled table models in the sheet.
            return null;
        }

        /// <summary>
        /// LoadRawTableData
        /// </summary>
        protected override void LoadRawTableData(XDocument doc, ECAMMainModel mainModel)
        {
            // Each Table-Data element holds the raw points of the table named by its NAME
            // attribute. That table must exist in the current sheet, or accessing its raw model
            // throws and the load fails.
            var tableData = doc.Descendants("Table-Data").Select(t => t);
            foreach (XElement rawData in tableData)
            {
                // Find the table that this data describes
                string tableName = rawData.Attribute("NAME").Value;

                DriveECAMTableModel tableModel = GetTableByName(mainModel, tableName) as DriveECAMTableModel;
                string elementVal = rawData.Value;

                // GetTableData writes each point as "\n\t" followed by "master, slave", then a
                // closing line break. So "\n\t1.5, 2\n\t3, 4" plus that break splits into "",
                // "1.5, 2" and "3, 4" with the break attached, and the empty first piece is
                // skipped below.
                string[] arrData = Regex.Split(elementVal, "\n\t");

                // Old raw rows are discarded before parsing, so the file fully replaces the raw
                // data.
                tableModel.RawDataModel.TableRows.Clear();
                int numOfValidLines = 0;
                List<Tuple<double, double>> xy = new List<Tuple<double, double>>();
                foreach (string s in arrData)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                       // TryParse with NumberStyles.Float accepts the space after the comma and a
                       // trailing line break. A field that fails to parse becomes 0, and a line
                       // without a comma throws at arrLine[1].
                       var arrLine = s.Split(',');
                        double masterPos;
                        double.TryParse(arrLine[0], NumberStyles.Float, CultureInfo.InvariantCulture, out masterPos);
                        double slavePos;
                        double.TryParse(arrLine[1], NumberStyles.Float, CultureInfo.InvariantCulture, out slavePos);

                        xy.Add(new Tuple<double, double>(masterPos, slavePos));

                        numOfValidLines++;
                    }
                }

                // UpdateNumberOfPoints gets the parsed count before the rows are filled. The loop
                // below indexes TableRows up to that count, so it relies on this call to provide
                // one row per point.
                tableModel.RawDataModel.UpdateNumberOfPoints(xy.Count, tableModel.Settings);
                for (int i = 0; i < xy.Count; i++)
                {
                    // Only row 0 is flagged IsFirstLine; the flags of the other rows are left as
                    // they are.
                    if (i == 0)
                    {
                        tableModel.RawDataModel.TableRows[i].IsFirstLine = true;
                    }

                    tableModel.RawDataModel.TableRows[i].MasterPos = xy[i].Item1;
                    tableModel.RawDataModel.TableRows[i].SlavePos = xy[i].Item2;
                }

                if ((tableModel.RawDataModel != null) && (tableModel.RawDataModel.UndoModel != null))
                {
                    // Clean undo
                    tableModel.RawDataModel.UndoModel.ClearUndoStack();
                }
            }
        }

        /// <summary>
        /// LoadSettings
        /// </summary>
        protected override void LoadSettings(XElement elem, ECAMMainModel mainModel, TargetModel targetModel)
        {
            // The NAME attribute links this settings element to a table; an element without NAME
            // throws here.
            string tableName = elem.Attribute("NAME").Value;
            DriveECAMTableSettings settings = GetSettingsByName(tableName, mainModel) as DriveECAMTableSettings;

            // File name
            if (settings != null)
            {
                // Data-Resource and ECAM-Work-Mode are read through Element(...).Value, which
                // throws when the element is absent.
                string data_resource_value = elem.Element("Data-Resource").Value;

                string work_mode = elem.Element("ECAM-Work-Mode").Value;
                // The flags come from exact, case-sensitive matches: only "Periodical" sets
                // periodic mode, and any other text clears it. The same holds below for
                // "Quadratic", "Incremental" and "Fixed".
                settings.IsPeriodicalWorkMode = (work_mode == "Periodical");

                // Input ratio numerator
                settings.InputRatioNumerator = XmlUtils.GetElementIntValue(elem, "Input-Ratio-Numerator", -1);

                // Input ratio denominator
                settings.InputRatioDenominator = XmlUtils.GetElementIntValue(elem, "Input-Ratio-Denominator", -1);

                // First index
                settings.FirstIndex = XmlUtils.GetElementIntValue(elem, "First-ET-Index", -1);

                // Starting position
                settings.StartingPosition = XmlUtils.GetElementIntValue(elem, "Starting-Position", -1);
                
                // Last gap shortening
                settings.LastGapShortening = XmlUtils.GetElementIntValue(elem, "Last-Gap-Shortening", -1);

                // Interpolation type
                string index_search = elem.Element("Interpolation-Type").Value;
                settings.IsQuadraticInterpolationType = (index_search == "Quadratic");

                // Index search mode
                string interpolation = elem.Element("Index-Search-Mode").Value;
                settings.IsIncrementalIndexSearchMode = (interpolation == "Incremental");


                // maximal limit velocity
                settings.MaxVelocity = XmlUtils.GetElementDoubleValue(elem, "Max-Velocity", -1);

                // maximal limit acceleration
                settings.MaxAcceleration = XmlUtils.GetElementDoubleValue(elem, "Max-Acc", -1);

                // maximal limit jerk
                settings.MaxJerk = XmlUtils.GetElementDoubleValue(elem, "Max-Jerk", -1);

                // show upper limits at table graph
                settings.ShowUpperLimits = XmlUtils.GetElementBoolValue(elem, "Show-Upper-Limits");

                // Table view
                string tableView = XmlUtils.GetElementStringValue(elem, "Table-View");
                // Table-View decides which view the table opens in: IsRawDataView is set to the
                // opposite of IsDesignMode.
                bool isDesignMode = tableView.IsDesignMode();
                var tableModel = GetTableByName(mainModel, tableName);
                if (tableModel != null)
                {
                    tableModel.IsRawDataView = !isDesignMode;
                }
            }
            // Master gap values are applied whenever the named table is a DriveECAMTableModel,
            // even if the settings lookup above found no DriveECAMTableSettings.
            DriveECAMTableModel dTableModel = GetTableByName(mainModel, tableName) as DriveECAMTableModel;
            if (dTableModel != null)
            {

                DriveECAMTableDataModel dataModel = dTableModel.DataModel as DriveECAMTableDataModel;
                if (dataModel != null)
                {
                    // Master gap
                    string masterGap = XmlUtils.GetElementStringValue(elem, "Master-Gap-Type");
                    // Master-Gap-Type and Master-Gap-Value set the designed data model; the
                    // Raw-Data-* elements set the raw model separately.
                    dataModel.IsMasterGapFixed = (masterGap == "Fixed");

                    // Master gap value
                    dataModel.MasterGap = XmlUtils.GetElementIntValue(elem, "Master-Gap-Value", -1);
                }

                DriveECAMRawTableDataModel rawDataModel = dTableModel.RawDataModel;
                if (rawDataModel != null)
                {
                    // Raw Data Master gap
                    string masterGap = XmlUtils.GetElementStringValue(elem, "Raw-Data-Master-Gap-Type");
                    rawDataModel.IsMasterGapFixed = (masterGap == "Fixed");

                    // Raw Data Master gap value
                    rawDataModel.MasterGap = XmlUtils.GetElementIntValue(elem, "Raw-Data-Master-Gap", -1);
                }
            }           
        }

        /// <summary>
        /// Builds the activation block. First comes a General-Settings child with the table count,
        /// the active table, the plot-all flag and the master speed, then one
        /// Table-Activation-Settings element per table, in table order.
        /// </summary>
        private XElement GetEAS_ActivationSettingsElement(ECAMMultiTablesModel multiTables)
        {
            XElement eas_activation_settings = new XElement("EAS-Activation-Settings");

            XElement generalSettings = new XElement("General-Settings");
            generalSettings.Add(new XElement("Table-Count", GetTableCount(multiTables)));
            generalSettings.Add(new XElement("Active-Table", SerializationUtils.GetActiveTable(multiTables)));
            generalSettings.Add(new XElement("View-All-Table-Plots", multiTables.ViewAllTablePlots));
            generalSettings.Add(new XElement("Master-Speed", multiTables.MasterSpeed));
            eas_activation_settings.Add(generalSettings);
           
            // This loop covers every entry of Tables, not the count used in Save. A table whose
            // settings are not DriveECAMTableSettings still gets an element, but one with no NAME
            // attribute and no children.
            for (int i = 0; i < multiTables.Tables.Count; i++)
            {
                ECAMTableModel model = multiTables.Tables[i];
                DriveECAMTableSettings settings = model.Settings as DriveECAMTableSettings;

                XElement table_activation_settings = new XElement("Table-Activation-Settings");
                if (settings != null)
                {
                    table_activation_settings.Add(new XAttribute("NAME", model.Name));

                    // Data-Resource repeats the table name, the same name used on that table's
                    // CATEGORY and Table-Data elements.
                    table_activation_settings.Add(new XElement("Data-Resource", model.Name));

                    table_activation_settings.Add(new XElement("ECAM-Work-Mode", SerializationUtils.GetPeriodicalWorkMode(settings)));

                    table_activation_settings.Add(new XElement("Input-Ratio-Numerator", settings.InputRatioNumerator));
                    table_activation_settings.Add(new XElement("Input-Ratio-Denominator", settings.InputRatioDenominator));
                    table_activation_settings.Add(new XElement("Master-Gap-Type", SerializationUtils.GetMasterGap(model)));
                    table_activation_settings.Add(new XElement("Master-Gap-Value", SerializationUtils.GetMasterGapValue(model)));
                    table_activation_settings.Add(new XElement("Raw-Data-Master-Gap-Type", SerializationUtils.GetRawDataMasterGap(model)));
                    table_activation_settings.Add(new XElement("Raw-Data-Master-Gap", SerializationUtils.GetRawDataMasterGapValue(model)));
                    table_activation_settings.Add(new XElement("First-ET-Index", settings.FirstIndex));
                    table_activation_settings.Add(new XElement("Starting-Position", settings.StartingPosition));
                    table_activation_settings.Add(new XElement("Last-Gap-Shortening", settings.LastGapShortening));
                    table_activation_settings.Add(new XElement("Interpolation-Type", SerializationUtils.GetQuadraticInterpolationType(settings)));
                    table_activation_settings.Add(new XElement("Index-Search-Mode", SerializationUtils.GetIncrementalIndexSearchMode(settings)));
                    table_activation_settings.Add(new XElement("Max-Velocity", settings.MaxVelocity));
                    table_activation_settings.Add(new XElement("Max-Acc", settings.MaxAcceleration));
                    table_activation_settings.Add(new XElement("Max-Jerk", settings.MaxJerk));
                    table_activation_settings.Add(new XElement("Show-Upper-Limits", settings.ShowUpperLimits));
                    table_activation_settings.Add(new XElement("Table-View", SerializationUtils.GetTableView(model)));
                }

                eas_activation_settings.Add(table_activation_settings);
            }

            return eas_activation_settings;
        }

        /// <summary>
        /// Turns a table's raw rows into the text of one Table-Data element named after the table.
        /// </summary>
        private XElement GetTableData(ECAMTableModel table)        
        {
                // For each line in the chart
                StringBuilder strData = new StringBuilder();
                var drive_table = table as DriveECAMTableModel;
                foreach (var column in drive_table.RawDataModel.TableRows)
                {
                    // Each point is written as a line break, a tab, then "master, slave" in the
                    // invariant culture; for example, 1.5 and 2 give "\n\t1.5, 2".
                    // LoadRawTableData splits on that same "\n\t" pair.
                    strData.AppendFormat(CultureInfo.InvariantCulture, "\n\t{0}, {1}", column.MasterPos, column.SlavePos);
                }

                // With no rows the builder stays empty and null is returned, so Save adds no
                // element.
                if (string.IsNullOrEmpty(strData.ToString()))
                {
                    return null;
                }
                  
                // AppendLine adds Environment.NewLine after the last point. On reload it stays
                // attached to the last value, and the number parse skips it as whitespace.
                strData.AppendLine();

                XElement tableData = new XElement("Table-Data", strData.ToString());
                tableData.Add(new XAttribute("NAME", table.Name));
                return tableData;
        }

        /// <summary>
        /// Builds the CATEGORY for one table: Number_Vals is fixed at 4, Number_Data is the
        /// designed row count, and one Data element follows for each row, in row order.
        /// </summary>
        private XElement GetTableCategory(ECAMTableModel table)
        {
            int numberVal = 4; // Master-Position, Slave-Position, Curve-Style and Phase-Pitch

            int numberData = table.DataModel.TableRows.Count; // Total

            var settings = table.Settings;

            XElement category = new XElement("CATEGORY");    // Each category/table
            category.Add(new XAttribute("NAME", table.Name));

            XElement ecamCurveData = new XElement("RESOURCES");    // Curve data
            ecamCurveData.Add(new XAttribute("NAME", "Curve_Data"));
            ecamCurveData.Add(new XElement("Number_Vals", numberVal));
            ecamCurveData.Add(new XElement("Number_Data", numberData));

            for (int i = 0; i < numberData; i++)
            {
                // A row that is not a DriveECAMTableRowModel makes GetDataValue return null, which
                // gives an empty Data element. ReadTableCurveData rejects that element on load
                // because it has no master position.
                XElement e = new XElement("Data", GetDataValue(table, i));
                ecamCurveData.Add(e);
            }
            category.Add(ecamCurveData);

            return category;
        }
                
        /// <summary>
        /// Override function of SerializerBase in order to get the string for Drive XML file
        /// </summary>
        protected override object GetDataValue(ECAMTableModel table, int i)
        {
            object o = null;

            var drive_table = table as DriveECAMTableModel;
            if (drive_table != null)
            {
                var drive_data = drive_table.DataModel.TableRows[i] as DriveECAMTableRowModel;
                if (drive_data != null)
                {
                    // Fields are joined with ", " in the invariant culture. For example, position
                    // 90, slave 45.5, style 2 and pitch 0 give "90, 45.5, 2, 0". The curve style
                    // is written as its integer value, and ReadTableCurveData reads the fields
                    // back in this order.
                    o = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", drive_data.MasterPos.Position, drive_data.SlavePos, (int)drive_data.CurveStyle, drive_data.PhasePitch);
                }
            }
            return o;
        }

        protected override string GetXsd()
        {
            // XmlSerializer.Load validates every drive file against this schema text before
            // reading any tables.
            return Resource1.drive;
        }


        #endregion
    }
}
