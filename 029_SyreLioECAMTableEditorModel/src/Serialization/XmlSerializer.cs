/*
 * Loads an ECAM table file in a fixed sequence that subclasses shape through virtual methods. Load
 * reads the XML without DTD processing and validates it against the schema text from GetXsd. Any
 * validation message stops the load with an error report. After that it replaces or creates the
 * current sheet, then calls LoadTables, LoadRawTableData (for some targets),
 * LoadActivationSettings and FinishLoad, in that order. The order matters because the later steps
 * look tables up by name in the sheet the earlier steps filled, and FinishLoad uses the active
 * table name set by LoadGeneralSettings. The protected helpers read the table count, find tables
 * by name and parse comma-separated curve data for the subclasses.
 */
using Common.Logging;
using SyreLio.Core.Base.Enums;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Core.UI;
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
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    using SyreLio.ECAMTableEditor.Model.TableSettings;

    /// <summary>
    /// XML serializer
    /// </summary>
    public class XmlSerializer : SerializerBase
    {
        #region Consts
        /// <summary>
        /// The _logger. Logger to store logs.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(XmlSerializer));
        #endregion Consts

        #region Fields

        /// <summary>
        /// Collects the messages raised during schema validation. It is recreated on each Load, so
        /// it only holds messages from the latest file.
        /// </summary>
        private StringBuilder _validationErrors;
        #endregion Fields

        /// <summary>
        /// Load from file
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="mainModel">Main model</param>
        /// <returns>Return true if succeeded to load from xml file</returns>
        public override bool Load(string path, ECAMMainModel mainModel, TargetModel target)
        {
            log.Info(SerializationUtils.GetLoadStringInfo(path, target));

            try
            {
                if (mainModel != null)
                {
                    if (File.Exists(path))
                    {
                        // DTDs are ignored and no resolver is set, so no external resources are
                        // fetched while the file is read.
                        var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                        XDocument doc;
                        using (XmlReader reader = XmlReader.Create(path, readerSettings))
                        {
                            doc = XDocument.Load(reader);
                        }

                        _validationErrors = new StringBuilder();

                        // Validation
                        var schemaSet = new XmlSchemaSet();
                        string xsd = GetXsd();
                        // The schema is added with an empty target namespace, which matches files
                        // whose elements carry no namespace. GetXsd must return schema text: the
                        // base version returns null, StringReader throws on null, and the load
                        // then ends in the general catch.
                        schemaSet.Add(string.Empty, XmlReader.Create(new StringReader(xsd)));
                        // Turning off the Unique Particle Attribution check lets the schema
                        // compile even if its content models are ambiguous.
                        schemaSet.CompilationSettings.EnableUpaCheck = false;

                        doc.Validate(schemaSet, (o, e) => 
                        {
                            _validationErrors.AppendFormat("{0}\n", e.Message);
                        });

                        // Any validation message rejects the file, and the model has not been
                        // changed yet at this point.
                        if (_validationErrors.Length > 0)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Serialization, true, "XmlValidation", ErrorMethodology == ECAMSerializerErrorMethod.ThrowException, _validationErrors.ToString());
                            return false;
                        }


                        // A sheet from another file is only detached here. If the current sheet
                        // came from this same path, it stays set and is removed from the selected
                        // target's table list below before a new sheet is created, so reloading a
                        // file replaces its sheet.
                        if (mainModel.CurrentSheetModel != null && mainModel.CurrentSheetModel.FilePath != path)
                        {
                            mainModel.CurrentSheetModel = null;
                        }

                        // A missing or non-numeric Tables value gives a count below 1, so no new
                        // sheet is created and LoadTables is not called.
                        int tablesCount = GetTableCount(doc);

                        if (tablesCount > 0)
                        {
                            // update ui, after first of all have been loaded :
                            if (mainModel.CurrentSheetModel != null)
                            {
                                mainModel.DevicesTables[mainModel.SelectedTarget].Remove(mainModel.CurrentSheetModel);
                            }

                            mainModel.CreateNewSheet();

                            // Create tables models
                            LoadTables(doc, mainModel.CurrentSheetModel);
                        }

                        // Raw point data is read only when IsGoldOrPlatDrive is true for the
                        // target. This runs after LoadTables because it finds tables by name in
                        // the new sheet.
                        if(target.IsGoldOrPlatDrive())
                        {
                            LoadRawTableData(doc, mainModel);
                        }

                        bool viewAllTablePlots = GetViewAllTablePlots(doc);
                        // If the table count was not positive and the current sheet was cleared
                        // above, it is null here and the master speed is not applied.
                        if (mainModel.CurrentSheetModel != null)
                        {
                            mainModel.CurrentSheetModel.MasterSpeed = GetMasterSpeed(doc);
                        }

                        // Activation settings run after the tables exist, because each table's
                        // settings are found by name. They also set ActiveTableName, which
                        // FinishLoad uses next.
                        LoadActivationSettings(doc, mainModel, target);
                        FinishLoad(mainModel, path, ActiveTableName, viewAllTablePlots);

                        return true;
                    }
                    else
                    {                        
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Serialization, true, "LoadFile", string.Format("File '{0}' does not exist!", path));
                    }
                }
            }
            catch (XmlException ex)
            {
                // For malformed XML, the error service is told whether the error methodology is
                // ThrowException. EasException is rethrown unchanged, and any other exception is
                // reported before false is returned.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Serialization, true, "Xml", ErrorMethodology == ECAMSerializerErrorMethod.ThrowException, ex.Message);
            }
            catch (Core.Base.Errors.EasException)
            {
                throw;

            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Serialization, true, "LoadFile", ex.Message);
            }

            return false;
        }

        protected virtual string GetXsd()
        {
            return null;
        }

        /// <summary>
        /// Returns the master speed (30000 by default)
        /// </summary>
        private double GetMasterSpeed(XDocument doc)
        {
            // 30000 is returned when there is no Master-Speed element, because First throws and
            // the catch logs the failure. An element whose text is not a number makes TryParse set
            // the value to 0 instead.
            double masterSpeed = 30000d;
            try
            {
                var element = doc.Descendants("Master-Speed").First();

                if (element != null)
                {
                    double.TryParse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out masterSpeed);
                }

            }
            catch (Exception e)
            {
                log.Error(string.Format("Fail to read '{0}'", "Master-Speed"));
            }

            return masterSpeed;
        }

        /// <summary>
        /// This method runs over the xml file and search for the "View-All-Table-Plots" tag
        /// in order to show the "Display all plots" check box
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool GetViewAllTablePlots(XDocument doc)
        {

            bool viewAllTablePlots = false;
            try
            {
                // Any exception during the lookup or the read leaves the result at false.
                var nodes = doc.Root.FindElementsByName("View-All-Table-Plots");
                if (nodes != null)
                {
                    viewAllTablePlots = XmlUtils.GetElementBoolValue(nodes.First(), "View-All-Table-Plots");
                }
            }
            catch (Exception ex)
            {
            }

            return viewAllTablePlots;
        }

        /// <summary>
        /// Load parameter activation settings
        /// </summary>
        protected virtual void LoadActivationSettings(XDocument doc, ECAMMainModel mainModel, TargetModel targetModel)
        {
            // Settings are read only from an EAS-Activation-Settings element directly under an
            // element named root; anywhere else they are ignored.
            var root = doc.Element("root");
            if (root != null)
            {
                var settings = root.Element("EAS-Activation-Settings");
                if (settings != null)
                {
                    var table = doc.Elements("EAS-Activation-Settings");
                    if (table != null)
                    {
                        // General settings are loaded before the per-table ones, and each
                        // Table-Activation-Settings child is handed to the subclass's
                        // LoadSettings.
                        LoadGeneralSettings(settings, mainModel, targetModel);


                        foreach (var elem in settings.Elements("Table-Activation-Settings"))
                        {
                            LoadSettings(elem, mainModel, targetModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// load general settings
        /// </summary>
        protected virtual void LoadGeneralSettings(XElement elem, ECAMMainModel mainModel, TargetModel targetModel)
        {
            if (mainModel != null)
            {
                var generalSettings = elem.Element("General-Settings");
                if (generalSettings != null)
                {
                    int tableCount = XmlUtils.GetElementIntValue(generalSettings, "Table-Count", -1);
                    // ActiveTableName is kept on the serializer, and Load passes it to FinishLoad.
                    ActiveTableName = XmlUtils.GetElementStringValue(generalSettings, "Active-Table");
                }
            }
        }

        /// <summary>
        /// Load settings
        /// </summary>
        protected virtual void LoadSettings(XElement elem, ECAMMainModel mainModel, TargetModel targetModel)
        {
        }

        /// <summary>
        /// Load tables
        /// </summary>
        protected virtual ECAMTableModel LoadTables(XDocument doc, ECAMMultiTablesModel multiTableModel)
        {
            // The base version creates no tables; a subclass supplies the real loading.
            return null;
        }

        /// <summary>
        /// Get count tables
        /// </summary>
        protected int GetTableCount(XDocument doc)
        {
            // Starts at -1, which stays when no Tables element exists, because First throws and
            // the catch swallows it. TryParse sets the count to 0 when the text is not an integer,
            // and text "3" gives 3.
            int count = -1;
            try
            {
                var tmp = doc.Descendants("Tables").First();

                if (tmp != null)
                {
                    int.TryParse(tmp.Value, out count);
                }
            }
            catch (Exception e)
            {
            }

            return count;
        }

        /// <summary>
        /// Get settings by table name
        /// </summary>
        protected GeneralSettingsModel GetSettingsByName(string name, ECAMMainModel mainModel)
        {
            // Returns the settings of the named table in the current sheet, or null when there is
            // no sheet or no such table.
            ECAMTableModel tableModel = GetTableByName(mainModel, name);

            if (tableModel != null)
            {
                return tableModel.Settings;
            }

            return null;
        }

        /// <summary>
        /// Get table by name
        /// </summary>
        protected ECAMTableModel GetTableByName(ECAMMainModel mainModel, string name)
        {
            // Linear search with exact name comparison where the first match wins, so with
            // duplicate names the later tables are never found.
            if (mainModel.CurrentSheetModel != null)
            {
                foreach (ECAMTableModel t in mainModel.CurrentSheetModel.Tables)
                {
                    if (t.Name == name)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses one Data element's text of the form "master, slave, style[, pitch]". For example,
        /// "90, 45.5, 2" gives 90, 45.5 and 2 with pitch 0.
        /// </summary>
        protected bool ReadTableCurveData(XElement elem, out double masterPos, out double slavePos, out int curveStyle, out UInt32 phasePitch)
        {
            // Read curve data
            string curve_data = elem.Value;

            // Get data from resource value
            string[] vals = curve_data.Split(',');

            if ((vals.Count() >= 1) && !string.IsNullOrEmpty(vals[0]))
            {
                // Parsing uses the invariant culture, and text that is not a number throws; only a
                // missing or empty field raises the resource message.
                masterPos = double.Parse(vals[0], CultureInfo.InvariantCulture);
            }
            else
            {
                throw new Exception(string.Format(Resource1.InvalidMasterPositionExceptionText, elem.GetElementAddress("NAME")));
            }

            if ((vals.Count() >= 2) && !string.IsNullOrEmpty(vals[1]))
            {
                slavePos = double.Parse(vals[1], CultureInfo.InvariantCulture);
            }
            else
            {
                throw new Exception(string.Format(Resource1.InvalidSlavePositionExceptionText, elem.GetElementAddress("NAME")));
            }

            if ((vals.Count() >= 3) && !string.IsNullOrEmpty(vals[2]))
            {
                // Curve style and phase pitch are parsed with the current culture and the default
                // integer style, which accepts the space after each comma. A non-integer style or
                // pitch throws, and so does a negative pitch.
                curveStyle = int.Parse(vals[2]);
            }
            else
            {
                throw new Exception(string.Format(Resource1.InvalidCurveStyleExceptionText, elem.GetElementAddress("NAME")));
            }

            // Not at all mandatory (Optional) - data exits in drive data only
            if ((vals.Count() >= 4) && !string.IsNullOrEmpty(vals[3]))
            {
                phasePitch = UInt32.Parse(vals[3]);
            }
            else
            {
                phasePitch = 0;
            }


            // This line is reached only when all mandatory fields have parsed; the method never
            // returns false.
            return true;
        }
    }
    
}
