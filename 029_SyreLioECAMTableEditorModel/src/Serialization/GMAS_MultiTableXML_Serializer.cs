/*
 * Exports every table of a multi-table model into one XML document and rebuilds tables and their
 * settings from such a document. Save writes a header category, then one CATEGORY per table whose
 * Curve_Data resource holds a "master, slave, style" Data element per row. It ends with an
 * EAS-Activation-Settings block of general and per-table settings. LoadTables, LoadSettings and
 * LoadGeneralSettings override the XmlSerializer base. They rebuild rows from each Curve_Data
 * resource in document order, fill a table's GMAS settings from the element whose NAME matches it,
 * and apply master axis and common-point flags to the current sheet. Table names tie the two
 * sections together, since both are written from table.Name.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.XML;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using Common.Logging;
using System.Linq;
using System.Collections.Generic;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    public class GMAS_MultiTableXML_Serializer : XmlSerializer, IECAMSerializer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GMAS_MultiTableXML_Serializer));
       
        public override bool Save(string path, ECAMMultiTablesModel multiTables)
        {
            log.Info(SerializationUtils.GetSaveStringInfo(path));
            bool result = false;
            try
            {
                // get count of tables to export
                int tableCount = GetTableCount(multiTables);
               
                // it will create  a simple xml document like this instance
                /*
                <?xml version="1.0" encoding="utf-8"?>
                <root xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xsi:noNamespaceSchemaLocation="proposed.xsd">
                  <FILE_DESCRIPTION NAME="EAS to GMAS ECAM XML data" VERSION="EASII Version 2.2 and above" />
                  <CATEGORY NAME="ECAM General data">
                    <RESOURCES NAME="ECAM_Header">
                      <Version>1.0</Version>
                      <dimension>1</dimension>
                      <Tables>2</Tables>
                    </RESOURCES>
                  </CATEGORY>
                  <CATEGORY NAME="Table 1">
                    <RESOURCES NAME="Curve_Data">
                      <fixed_gap>0</fixed_gap>
                      <Number_Vals>3</Number_Vals>
                      <Number_Data>6</Number_Data>
                      <Data>0, 0, 0</Data>
                      <Data>16, -23.28316, 0</Data>
                    </RESOURCES>
                  </CATEGORY>
                  <CATEGORY NAME="Table 2">
                    <RESOURCES NAME="Curve_Data">
                      <fixed_gap>0</fixed_gap>
                      <Number_Vals>3</Number_Vals>
                      <Number_Data>2</Number_Data>
                      <Data>1, 75, 3</Data>
                    </RESOURCES>
                  </CATEGORY>
                  <EAS-Activation-Settings>
                    <General-Settings>
                      <Table-Count>2</Table-Count>
                      <Master-Axis>GroupMaster (Master)</Master-Axis>
                      <Master-Units>Meters</Master-Units>
                      <Common-Master-Points>false</Common-Master-Points>
                      <Common-Table-Points>false</Common-Table-Points>
                      <Active-Table>Table_2</Active-Table>
                      <View-All-Table-Plots>false</View-All-Table-Plots>
                      <Master-Speed>0.01</Master-Speed>
                    </General-Settings>
                    <Table-Activation-Settings NAME="Table 1">
                      <Data-Resource>Table 1</Data-Resource>
                      <Relative-Master-Pts>false</Relative-Master-Pts>
                      <Relative-Slave-Pts>true</Relative-Slave-Pts>
                      <Master-Gap-Type>Variable</Master-Gap-Type>
                      <Master-Gap-Value>16</Master-Gap-Value>
                      <Slave-Axis>GroupVirtual (Slave_1)</Slave-Axis>
                      <Slave-Units>Meters</Slave-Units>
                      <Master-Offset>0</Master-Offset>
                      <Slave-Offset>0</Slave-Offset>
                      <Master-Scaling>1</Master-Scaling>
                      <Slave-Scaling>1</Slave-Scaling>
                      <Master-Sync-Pos>0</Master-Sync-Pos>
                      <Master-Value-Source>GroupPosSetpoint</Master-Value-Source>
                      <Curve-Style-Type>Variable</Curve-Style-Type>
                      <Curve-Style>Linearinterp</Curve-Style>
                      <ECAM-Work-Mode>Non-Periodic</ECAM-Work-Mode>
                      <Use-Auto-Offset>false</Use-Auto-Offset>
                      <Max-Velocity>0.8000000000000000444089209850063</Max-Velocity>
                      <Max-Acc>8</Max-Acc>
                      <Max-Jerk>800</Max-Jerk>
                      <Show-Upper-Limits>false</Show-Upper-Limits>
                    </Table-Activation-Settings>
                      ...
                  </EAS-Activation-Settings>
                </root>
                */
                
                //create a xml document and add elements to it
                XDocument doc = new XDocument();
                
                // add the first node - declaration
                doc.Declaration = new XDeclaration("1.0", "utf-8", "");
                // add the second node - root
                XElement rootElem = new XElement("root");
                // The xsi namespace is declared on root through an xmlns attribute, so the
                // schema-location attribute is written with the xsi prefix, as in the sample
                // above.
                XNamespace xsiNameSp = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
                rootElem.Add(new XAttribute(XNamespace.Xmlns + "xsi", xsiNameSp));
                rootElem.Add(new XAttribute(xsiNameSp + "noNamespaceSchemaLocation", "proposed.xsd"));
                // The root joins the document before its children are added; later Add calls
                // change the same element, so the saved tree is complete.
                doc.AddFirst(rootElem);

                // add FILE_DESCRIPTION node
                XElement fileDescriptionElem = new XElement("FILE_DESCRIPTION");
                // add attribute to this node
                fileDescriptionElem.Add(new XAttribute("NAME", "EAS to GMAS ECAM XML data"));
                fileDescriptionElem.Add(new XAttribute("VERSION", "EASII Version 2.2 and above"));
                // add ECAM_General_data node
                XElement ecamGeneralDataElem = new XElement("CATEGORY");
                ecamGeneralDataElem.Add(new XAttribute("NAME", "ECAM General data"));
                // add ECAM_Header node
                XElement ecamHeaderElem = new XElement("RESOURCES");
                ecamHeaderElem.Add(new XAttribute("NAME", "ECAM_Header"));
                ecamHeaderElem.Add(new XElement("Version", "1.0"));
                ecamHeaderElem.Add(new XElement("dimension", "1"));
                // Tables comes from GetTableCount, the same count that bounds the per-table loop
                // below.
                ecamHeaderElem.Add(new XElement("Tables", tableCount));
                ecamGeneralDataElem.Add(ecamHeaderElem);
                
                // add it to root node
                rootElem.Add(fileDescriptionElem);
                rootElem.Add(ecamGeneralDataElem);
                
                // go through all tables and add them to xml
                for (int i = 0; i < tableCount; i++)
                {
                    // Only the first tableCount tables become CATEGORY elements, in list order,
                    // while the activation block below walks every table in the list.
                    ECAMTableModel table = multiTables.Tables[i];
                    XElement tableCategotyNode = GetTableCategory(table);
                    rootElem.Add(tableCategotyNode);
                }

                XElement easActivationNode = CreateEAS_Activation_Settings(multiTables);
                rootElem.Add(easActivationNode);

                doc.Save(path);
                result = true;

            }
            catch (Exception ex)
            {
                // Any exception while building or writing the document is shown as a file error
                // and reported as false.
                result = false;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FileError, true, "SaveFile", ex.Message);
            }
            return result;

        }

        /// <summary>
        /// Fills tables in document order: the n-th Curve_Data resource found anywhere in the
        /// document goes to table number n and takes its parent CATEGORY's NAME. Every RESOURCES
        /// element needs a NAME attribute, and each Curve_Data one needs a parent with NAME, or the
        /// lookup throws.
        /// </summary>
        protected override ECAMTableModel LoadTables(XDocument doc, ECAMMultiTablesModel multiTableModel)
        {
            // select Curve_Data category nodes from xml
            IEnumerable<XElement> nodes = doc.Descendants("RESOURCES").Where(t => t.Attribute("NAME").Value == "Curve_Data");
            int tabelNum = 1;
            // iterate through all category nodes
            foreach (XElement node in nodes)
            {
                // get the table name from parent node CATEGORY
                string tableName = node.Parent.Attribute("NAME").Value;
                // Missing elements give -1. Only a fixed_gap of exactly 1 makes the gap fixed, so
                // -1, 0 or 2 all give a variable gap.
                int fixedGap = XmlUtils.GetElementIntValue(node, "fixed_gap", -1);
                int numVals = XmlUtils.GetElementIntValue(node, "Number_Vals", -1);
                int numData = XmlUtils.GetElementIntValue(node, "Number_Data", -1);
                ECAMTableModel table = null;
                if (table == null)
                {
                    // tabelNum advances once per resource, so tables are numbered 1, 2, 3 and so
                    // on without gaps.
                    table = multiTableModel.GetTableByNumber(tabelNum++);
                    table.Name = tableName;
                }


                GMASECAMTableSettings tableSettings = table.Settings as GMASECAMTableSettings;
                // LoadSettings also sets this flag from Master-Gap-Type; whichever runs later
                // decides.
                tableSettings.IsMasterGapFixed = fixedGap==1;

                // iterate through all data nodes in Table_xx category
                List<string> dataForTable= new List<string>();
                foreach (XElement dataNode in node.Elements("Data"))
                {
                    double masterPos;
                    double slavePos;
                    int curveStyle;
                    
                    // ReadTableCurveData comes from the base class, and its fifth output is
                    // discarded. Rows it rejects are skipped without error, so a table may get
                    // fewer rows than Number_Data states.
                    bool success = ReadTableCurveData(dataNode, out masterPos, out slavePos, out curveStyle, out _);

                    if (success)
                    {
                        // Rows are rebuilt as "\t{master}\t{slave}\t{style}" text, the same shape
                        // the text serialiser's GetDataFromLine produces for AddRowsWithData.
                        // Values use the current culture's ToString.
                        dataForTable.Add(string.Format("\t{0}\t{1}\t{2}", masterPos.ToString(), slavePos.ToString(), curveStyle.ToString()));
                    }

                }

                if (table != null && table.DataModel != null)
                {
                    // store  row data 
                    table.DataModel.AddRowsWithData(table.Settings, dataForTable.ToArray(), -1, true);
                    table.DataModel.FixRowsIndexCount();
                    // clear the undo stack after a legit ECAM table load from EASII
                    if (table.DataModel.UndoModel != null)
                    {
                        table.DataModel.UndoModel.ClearUndoStack();
                    }
                }
            }
            // return null as we dont need and don't create only one table by this order of element - we don t have any settings here 
            return null;
        }

        /// <summary>
        /// Fills one table's GMAS settings from a Table-Activation-Settings element, finding the
        /// settings through GetSettingsByName with the element's NAME attribute. Nothing is changed
        /// when no GMAS settings match.
        /// </summary>
        protected override void LoadSettings(XElement elem, ECAMMainModel mainModel, TargetModel targetModel)
        {
            string tableName = elem.Attribute("NAME").Value;
            GMASECAMTableSettings tableSettings = GetSettingsByName(tableName, mainModel) as GMASECAMTableSettings;
            if (tableSettings != null)
            {
                // Data-Resource must be present: its value is read and discarded, but a missing
                // element throws.
                _ = elem.Element("Data-Resource").Value;
                string slaveAxisName = XmlUtils.GetElementStringValue(elem, "Slave-Axis");
                // The slave axis is found by name in the target model through GetGmasNetworkChild.
                tableSettings.SlaveAxis = GetGmasNetworkChild(targetModel, slaveAxisName);
                // Missing limits fall back to -1.0. Further down, missing gap value, offsets,
                // scalings and sync position keep the values the settings already hold.
                tableSettings.MaxVelocity = XmlUtils.GetElementDoubleValue(elem, "Max-Velocity", -1.0);
                tableSettings.MaxAcceleration = XmlUtils.GetElementDoubleValue(elem, "Max-Acc", -1.0);
                tableSettings.MaxJerk = XmlUtils.GetElementDoubleValue(elem, "Max-Jerk", -1.0);
                tableSettings.ShowUpperLimits = XmlUtils.GetElementBoolValue(elem, "Show-Upper-Limits");
                tableSettings.RelativeMasterPoints = XmlUtils.GetElementBoolValue(elem, "Relative-Master-Pts");
                tableSettings.RelativeSlavePoints = XmlUtils.GetElementBoolValue(elem, "Relative-Slave-Pts");
                string maketGapTypeStr = XmlUtils.GetElementStringValue(elem, "Master-Gap-Type");
                // The gap type text, "Fixed" or "Variable" as Save writes it, is mapped to the
                // flag by SerializationUtils.
                tableSettings.IsMasterGapFixed = SerializationUtils.GetMasterGapType(maketGapTypeStr);
                tableSettings.MasterGapValue = XmlUtils.GetElementIntValue(elem, "Master-Gap-Value", tableSettings.MasterGapValue);
                tableSettings.MasterOffset = XmlUtils.GetElementDoubleValue(elem, "Master-Offset", tableSettings.MasterOffset);
                tableSettings.SlaveOffset = XmlUtils.GetElementDoubleValue(elem, "Slave-Offset", tableSettings.SlaveOffset);
                tableSettings.MasterScaling = XmlUtils.GetElementDoubleValue(elem, "Master-Scaling", tableSettings.MasterScaling);
                tableSettings.SlaveScaling = XmlUtils.GetElementDoubleValue(elem, "Slave-Scaling", tableSettings.SlaveScaling);
                string ecamWorkModeValue = XmlUtils.GetElementStringValue(elem, "ECAM-Work-Mode");
                tableSettings.ECAMWorkMode = SerializationUtils.GetWorkMode(ecamWorkModeValue);
                tableSettings.UseAutoOffset = XmlUtils.GetElementBoolValue(elem, "Use-Auto-Offset");
                tableSettings.MasterSyncPosition = XmlUtils.GetElementDoubleValue(elem, "Master-Sync-Pos", tableSettings.MasterSyncPosition);
                string masterValueSourceStr = XmlUtils.GetElementStringValue(elem, "Master-Value-Source");
                tableSettings.MasterValueSource = SerializationUtils.GetMasterValueSource(masterValueSourceStr);
                string curveStyleTypeStr = XmlUtils.GetElementStringValue(elem, "Curve-Style-Type");
                // Only "Fixed", in any letter case, makes the curve style fixed; "Variable" or any
                // other text gives false.
                tableSettings.IsCurveStyleFixed = string.Equals(curveStyleTypeStr, "Fixed", StringComparison.InvariantCultureIgnoreCase);
                string curveStyleStr = XmlUtils.GetElementStringValue(elem, "Curve-Style");
                tableSettings.CurveStyle = SerializationUtils.GetCurveStyle(curveStyleStr);
            }
        }
        /// <summary>
        /// Runs the base handling first, then applies the General-Settings child to the current
        /// sheet: the master axis by name and the two common-point flags. Without a
        /// General-Settings child nothing more is done.
        /// </summary>
        protected override void LoadGeneralSettings(XElement elem, ECAMMainModel mainModel, TargetModel targetModel)
        {
            base.LoadGeneralSettings(elem, mainModel, targetModel);

            if (mainModel != null)
            {
                XElement masterUnitsELement = null;

                XElement generalSettings = elem.Element("General-Settings");
                if (generalSettings != null)
                {
                    string masterAxisName = XmlUtils.GetElementStringValue(generalSettings, "Master-Axis");
                    // With no current sheet (no tables were loaded) the master axis is not applied.
                    if (mainModel.CurrentSheetModel != null)
                        mainModel.CurrentSheetModel.MasterAxis = GetGmasNetworkChild(targetModel, masterAxisName);

                    masterUnitsELement = generalSettings.Element("Master-Units");
                    string masterUnits = string.Empty;
                    if (masterUnitsELement != null && !string.IsNullOrEmpty(masterUnitsELement.Value))
                    {
                        masterUnits = masterUnitsELement.Value;
                        
                    }

                    if (mainModel.CurrentSheetModel != null)
                    {
                        // Without a current sheet, these flags are skipped as well.
                        mainModel.CurrentSheetModel.CommonMasterPoints = XmlUtils.GetElementBoolValue(generalSettings, "Common-Master-Points");
                        mainModel.CurrentSheetModel.CommonTablePoints = XmlUtils.GetElementBoolValue(generalSettings, "Common-Table-Points");
                    }
                }
                
            }
        }

        /// <summary>
        /// Builds the EAS-Activation-Settings block: one General-Settings element, then one
        /// Table-Activation-Settings element for each table whose settings are GMAS; other tables
        /// are left out. XElement writes bool and double content through XmlConvert, giving
        /// "true"/"false" and culture-independent numbers.
        /// </summary>
        private XElement CreateEAS_Activation_Settings(ECAMMultiTablesModel multiTables)
        {
            XElement eas_activationSettings = new XElement("EAS-Activation-Settings");
            // add General-Settings node
            XElement generalSettings = new XElement("General-Settings");
            // Table-Count uses GetTableCount, matching the header's Tables value.
            generalSettings.Add(new XElement("Table-Count", GetTableCount(multiTables)));
            // Master-Axis and Master-Units are written only when a master axis is set; otherwise
            // the loader finds no axis name.
            if (multiTables.MasterAxis != null)
            {
                generalSettings.Add(new XElement("Master-Axis", multiTables.MasterAxis.Name));
                generalSettings.Add(new XElement("Master-Units", GetUnitsForTarget(multiTables.MasterAxis)));
            }
            generalSettings.Add(new XElement("Common-Master-Points", multiTables.CommonMasterPoints));
            generalSettings.Add(new XElement("Common-Table-Points", multiTables.CommonTablePoints));
            generalSettings.Add(new XElement("Active-Table", SerializationUtils.GetActiveTable(multiTables)));
            generalSettings.Add(new XElement("View-All-Table-Plots", multiTables.ViewAllTablePlots));
            generalSettings.Add(new XElement("Master-Speed", multiTables.MasterSpeed));

            eas_activationSettings.Add(generalSettings);

            for (int i = 0; i < multiTables.Tables.Count; i++)
            {
                ECAMTableModel table = multiTables.Tables[i];
                GMASECAMTableSettings tableSettings = table.Settings as GMASECAMTableSettings;

                if (tableSettings != null)
                {

                    XElement eas_activationTableSettings = new XElement("Table-Activation-Settings");
                    // NAME and Data-Resource both carry table.Name, the same text GetTableCategory
                    // writes as the CATEGORY NAME. LoadSettings finds the settings by this name.
                    eas_activationTableSettings.Add(new XAttribute("NAME", table.Name));
                    eas_activationTableSettings.Add(new XElement("Data-Resource", table.Name));
                    eas_activationTableSettings.Add(new XElement("Relative-Master-Pts", tableSettings.RelativeMasterPoints));
                    eas_activationTableSettings.Add(new XElement("Relative-Slave-Pts", tableSettings.RelativeSlavePoints));
                    // "Fixed" and "Variable" are the texts LoadSettings maps back through
                    // GetMasterGapType.
                    eas_activationTableSettings.Add(new XElement("Master-Gap-Type", tableSettings.IsMasterGapFixed? "Fixed" : "Variable"));
                    eas_activationTableSettings.Add(new XElement("Master-Gap-Value", tableSettings.MasterGapValue));
                    // Slave-Axis and Slave-Units are omitted when no slave axis is set.
                    if (tableSettings.SlaveAxis != null)
                    {
                        eas_activationTableSettings.Add(new XElement("Slave-Axis", tableSettings.SlaveAxis.Name));
                        eas_activationTableSettings.Add(new XElement("Slave-Units", GetUnitsForTarget(tableSettings.SlaveAxis)));
                    }
                    eas_activationTableSettings.Add(new XElement("Master-Offset", tableSettings.MasterOffset));
                    eas_activationTableSettings.Add(new XElement("Slave-Offset", tableSettings.SlaveOffset));
                    eas_activationTableSettings.Add(new XElement("Master-Scaling", tableSettings.MasterScaling));
                    eas_activationTableSettings.Add(new XElement("Slave-Scaling", tableSettings.SlaveScaling));
                    eas_activationTableSettings.Add(new XElement("Master-Sync-Pos", tableSettings.MasterSyncPosition));
                    eas_activationTableSettings.Add(new XElement("Master-Value-Source", SerializationUtils.GetMasterValueSource(tableSettings.MasterValueSource)));
                    eas_activationTableSettings.Add(new XElement("Curve-Style-Type", SerializationUtils.GetCurveStyleType(tableSettings.IsCurveStyleFixed)));
                    // The curve style is written as its enum description text, such as
                    // "Linearinterp" in the sample, which LoadSettings passes to GetCurveStyle.
                    eas_activationTableSettings.Add(new XElement("Curve-Style", tableSettings.CurveStyle.GetEnumDescription(CurveStyle.LinearInterp)));
                    eas_activationTableSettings.Add(new XElement("ECAM-Work-Mode", SerializationUtils.GetPeriodicalWorkMode(tableSettings.ECAMWorkMode)));
                    eas_activationTableSettings.Add(new XElement("Use-Auto-Offset", tableSettings.UseAutoOffset));
                    eas_activationTableSettings.Add(new XElement("Max-Velocity", tableSettings.MaxVelocity));
                    eas_activationTableSettings.Add(new XElement("Max-Acc", tableSettings.MaxAcceleration));
                    eas_activationTableSettings.Add(new XElement("Max-Jerk", tableSettings.MaxJerk));
                    eas_activationTableSettings.Add(new XElement("Show-Upper-Limits", tableSettings.ShowUpperLimits));
                    // add the node to root node
                    eas_activationSettings.Add(eas_activationTableSettings);

                }
            }

            // return eas_activation ndoe back 
            return eas_activationSettings;
        }

        
        /// <summary>
        /// Builds one CATEGORY for a table. Its NAME is the table name, and its Curve_Data resource
        /// holds fixed_gap, Number_Vals, Number_Data and one Data element per row. Unlike the text
        /// format, every row carries all three values, whatever the gap type or row index. For
        /// example, a table with 2 rows gives Number_Data 2 and two Data elements.
        /// </summary>
        private XElement GetTableCategory(ECAMTableModel table)
        {
            //represents how many options are available for this table structure - 2 points pair + one extra - 
            int nValues = 3;
            //number of points stored in this table
            int nData = table.DataModel.TableRows.Count;
            XAttribute tableNameAttribute = new XAttribute("NAME", table.Name);
            // add attribute to category - we need this attribute for automatic naming of tables 
            XElement tableCategoryElem = new XElement("CATEGORY");
            tableCategoryElem.Add(tableNameAttribute);
            //create curve data resourse
            XElement curveDataElem = new XElement("RESOURCES");
            curveDataElem.Add(new XAttribute("NAME", "Curve_Data"));
            curveDataElem.Add(new XElement("fixed_gap", GetFixGap(table)));//fixed_gap
            curveDataElem.Add(new XElement("Number_Vals", nValues));//Number_Vals
            curveDataElem.Add(new XElement("Number_Data", nData));//Number_Data
            for (int index = 0; index < nData; index++)
            {
                XElement dataElem = new XElement("Data", GetDataValue(table, index));
                curveDataElem.Add(dataElem);
            }
            tableCategoryElem.Add(curveDataElem);
            return tableCategoryElem;
        }

        protected override object GetDataValue(ECAMTableModel table, int i)
        {
            // Example: a row at master 16, slave -23.28316 and curve style 0 gives "16, -23.28316,
            // 0"; the style is written as its integer value.
            GMASECAMTableRowModel row = table.DataModel.TableRows[i] as GMASECAMTableRowModel;
            // Numbers are written with the invariant culture and no fixed precision, unlike the text
            // format. The invariant culture keeps the decimal separator apart from the ",
            // " separator.
            string rowString = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", row.MasterPos.Position, row.SlavePos, (int) row.CurveStyle);
            return rowString;
        }



        /// <summary>
        /// Builds a table name from its number: "Table 3" when nice is true, "Table3" otherwise.
        /// </summary>
        string GetTableName(int tableNumber, bool nice)
        {
            if (nice)
            {
                return string.Format("Table {0}", tableNumber);
            }
            return string.Format("Table{0}", tableNumber);
        }

        /// <summary>
        /// Supplies the schema text stored in the resources under gmas to the XmlSerializer base
        /// through this override.
        /// </summary>
        protected override string GetXsd()
        {
            return Resource1.gmas;
        }
        
    }
}
