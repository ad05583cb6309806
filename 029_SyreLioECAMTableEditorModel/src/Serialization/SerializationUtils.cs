/*
 * Maps ECAM table settings to and from the text tokens used in table files, and picks a serializer
 * from a file name's extension. Most helpers come in pairs: one writes a bool or enum as a token
 * such as "Fixed"/"Variable" or "Periodical"/"Non-Periodical", and the other reads that token
 * back, usually ignoring case and falling back to a default for text it doesn't recognize. Other
 * helpers build load and save status messages from resource formats, find an open multi-table
 * model by device and file path, and build the .cam file name for a table. All members are static,
 * and the logger is the only shared state.
 */
using System;
using System.IO;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    public static class SerializationUtils
    {
        /// <summary>
        /// Returns null and sets error to the resource message when no extension matches. Otherwise
        /// error is left empty.
        /// </summary>
        public static IECAMSerializer GetSerializer(string fileName, TargetModel target, out string error)
        {
            IECAMSerializer serializer = null;
            error = string.Empty;

            // The extension comparison is exact and case-sensitive, so "table.DCX" matches no
            // branch and ends in the error case.
            if (System.IO.Path.GetExtension(fileName) == ".dcx")
            {
                serializer = new ECAMDriveMultyTableSerializer();
            }
            else if (System.IO.Path.GetExtension(fileName) == ".xlsx")
            {
                // Only ".xlsx" depends on the target, so target must be non-null for Excel files.
                // The other extensions ignore it.
                if (target.IsMaestro())
                {
                    serializer = new ECAMGMASExcelSerializer();
                }
                else
                {
                    serializer = new ECAMDriveExcelSerializer();
                }
            }           
            else if (System.IO.Path.GetExtension(fileName) == ".gcx")
            {
                serializer = new GMAS_MultiTableXML_Serializer();
            }
            else if (System.IO.Path.GetExtension(fileName) == ".cam")
            {
                serializer = new ECAM_TableSerialiser();
            }
            else
            {
                error = Resource1.NoValidSerializerError;
            }

            return serializer;
        }

        public static string GetFileExtensionFilter(TargetModel target)
        {
            string str = string.Empty;

            // Returns an empty filter when target is null.
            if (target != null)
            {
                if (target.IsMaestro())
                {
                    str = Resource1.MaestroFilter;
                }
                else
                {
                    str = Resource1.DriveFilter;
                }
            }

            return str;
        }

        public static string GetPeriodicalWorkMode(DriveECAMTableSettings settings)
        {
            if (settings != null)
            {
                // A null settings object gives "Non-Periodical", the same as IsPeriodicalWorkMode
                // being false.
                return settings.IsPeriodicalWorkMode ? "Periodical" : "Non-Periodical";
            }
            else
            {
                return "Non-Periodical";
            }
        }

        public static bool GetPeriodicalWorkMode(string str)
        {
            // This is the inverse of the method above. Only "Periodical" (in any case) gives true,
            // so "Linear", an empty string and null all give false.
            return string.Equals(str, "Periodical", StringComparison.InvariantCultureIgnoreCase);
        }

        internal static object GetPeriodicalWorkMode(ECAM_PERIODIC_ENUM workMode)
        {
            if (workMode == ECAM_PERIODIC_ENUM.ECAM_PERIODIC)
            {
                return "Periodical";
            }
            else if (workMode == ECAM_PERIODIC_ENUM.ECAM_NON_PERIODIC)
            {
                return "Non-Periodical";
            }

            // Any value other than the periodic and non-periodic members, including ECAM_LINEAR,
            // is written as "Linear". GetWorkMode reads that back as ECAM_LINEAR.
            return "Linear";
        }
        
        public static string GetMasterGap(ECAMTableModel table)
        {
            string res = string.Empty;
            // Returns an empty string when the table's data model is not a drive data model. The
            // reading overload below then returns false for that empty string.
            DriveECAMTableDataModel dataModel = table.DataModel as DriveECAMTableDataModel;
            if (dataModel != null)
            {
                res = dataModel.IsMasterGapFixed ? "Fixed" : "Variable";
            }

            return res;
        }

        /// <summary>
        /// Returns 0 when table is null or its data model is not a drive data model.
        /// </summary>
        internal static int GetMasterGapValue(ECAMTableModel table)
        {
            int res = 0;
            if (table != null)
            {
                DriveECAMTableDataModel dataModel = table.DataModel as DriveECAMTableDataModel;
                if (dataModel != null)
                {
                    res = dataModel.MasterGap;
                }
            }

            return res;
        }

        /// <summary>
        /// Reads the token written by GetMasterGap(ECAMTableModel). A case-insensitive match on
        /// "Fixed" gives true, and anything else gives false.
        /// </summary>
        public static bool GetMasterGap(string str)
        {
            return string.Equals("Fixed", str, StringComparison.InvariantCultureIgnoreCase);
        }

        internal static string GetRawDataMasterGap(ECAMTableModel table)
        {
            string res = string.Empty;
            // Reads the raw data model rather than DataModel, so a table that is not a
            // DriveECAMTableModel, or has no raw data, gives an empty string.
            DriveECAMTableModel driveEtable = table as DriveECAMTableModel;
            if (driveEtable != null)
            {
                DriveECAMRawTableDataModel dataModel = driveEtable.RawDataModel;
                if (dataModel != null)
                {
                    res = dataModel.IsMasterGapFixed ? "Fixed" : "Variable";
                }
            }

            return res;
        }

        /// <summary>
        /// This is the raw-data counterpart of GetMasterGapValue, and falls back to 0 in the same
        /// cases.
        /// </summary>
        internal static int GetRawDataMasterGapValue(ECAMTableModel table)
        {
            int res = 0;
            DriveECAMTableModel driveEtable = table as DriveECAMTableModel;
            if (driveEtable != null)
            {
                DriveECAMRawTableDataModel dataModel = driveEtable.RawDataModel;
                if (dataModel != null)
                {
                    res = dataModel.MasterGap;
                }
            }

            return res;
        }

        public static string GetQuadraticInterpolationType(DriveECAMTableSettings settings)
        {
            return settings.IsQuadraticInterpolationType ? "Quadratic" : "Linear";
        }

        public static string GetIncrementalIndexSearchMode(DriveECAMTableSettings settings)
        {
            // Has a matching reader below. Only "Incremental" (in any case) reads back as true,
            // and "Direct" or any other text reads as false.
            return settings.IsIncrementalIndexSearchMode ? "Incremental" : "Direct";
        }

        public static bool GetIncrementalIndexSearchMode(string str)
        {
            return string.Equals(str, "Incremental", StringComparison.InvariantCultureIgnoreCase);
        }
     
        public static string GetLoadStringInfo(string path, TargetModel target)
        {
            string res = string.Empty;
            // Without a target, the message uses NotationConventions.None as the name. The target
            // name is format argument 0 and the path is argument 1.
            string targetName = NotationConventions.None;
            if (target != null)
            {
                targetName = target.Name;
            }

            res = String.Format(Resource1.LoadStringInfo, targetName, path);

            return res;
        }

        internal static object GetSaveStringInfo(string path)
        {
            string res = string.Empty;
            res = String.Format(Resource1.SaveStringInfo, path);

            return res;
        }
        
        public static ECAM_PERIODIC_ENUM GetWorkMode(string workMode)
        {
            // Starts as ECAM_PERIODIC so that text it can't match still yields a mode. For
            // example, "periodical" in lower case hits no case, because switch matching is
            // case-sensitive, so it is logged and returned as ECAM_PERIODIC.
            ECAM_PERIODIC_ENUM mode = ECAM_PERIODIC_ENUM.ECAM_PERIODIC;

            switch (workMode)
            {
                case ("Periodical"):
                    mode = ECAM_PERIODIC_ENUM.ECAM_PERIODIC;
                    break;
                case "Non-Periodical":
                    mode = ECAM_PERIODIC_ENUM.ECAM_NON_PERIODIC;
                    break;
                case "Linear":
                    mode = ECAM_PERIODIC_ENUM.ECAM_LINEAR;
                    break;
                default:
                    // Logs the bad value and keeps the periodic default, so a bad file value never
                    // causes an exception here.
                    log.Error(String.Format("ECAM Work Mode can not convetr value='{0}' to a valid value", workMode));
                    break;
            }

            return mode;
        }
        
        internal static string GetActiveTable(ECAMMultiTablesModel multiTables)
        {
            // Returns an empty string when there is no model or no table is selected.
            string res = string.Empty;
            if (multiTables != null)
            {
                if (multiTables.SelectedTable != null)
                {
                    res = multiTables.SelectedTable.Name;
                }
            }

            return res;
        }

        internal static ECAM_VALUE_SRC_ENUM GetMasterValueSource(string mvs)
        {
            // Matching ignores case, and text that isn't recognized keeps the ECAM_POSITION_TARGET
            // default.
            ECAM_VALUE_SRC_ENUM value = ECAM_VALUE_SRC_ENUM.ECAM_POSITION_TARGET;
            if (string.Equals(mvs, "Target-Position", StringComparison.InvariantCultureIgnoreCase))
            {
                value = ECAM_VALUE_SRC_ENUM.ECAM_POSITION_TARGET;
            }
            else if (string.Equals(mvs, "Actual-Position", StringComparison.InvariantCultureIgnoreCase))
            {
                value = ECAM_VALUE_SRC_ENUM.ECAM_POSITION_ACTUAL;
            } 
            else if (string.Equals(mvs, "Auxiliary-Position", StringComparison.InvariantCultureIgnoreCase))
            {
                value = ECAM_VALUE_SRC_ENUM.ECAM_POSITION_AUX;
            }

            return value;
        }

        internal static string GetMasterValueSource(ECAM_VALUE_SRC_ENUM mvs)
        {
            // Enum values other than the three handled here give an empty string, which the string
            // overload reads back as ECAM_POSITION_TARGET.
            string res = string.Empty;
            if (mvs == ECAM_VALUE_SRC_ENUM.ECAM_POSITION_TARGET)
            {
                res = "Target-Position";
            }
            else if (mvs == ECAM_VALUE_SRC_ENUM.ECAM_POSITION_ACTUAL)
            {
                res = "Actual-Position";
            }
            else if (mvs == ECAM_VALUE_SRC_ENUM.ECAM_POSITION_AUX)
            {
                res = "Auxiliary-Position";
            }

            return res;
        }

        internal static CurveStyle GetCurveStyle(string curveStyle)
        {
            CurveStyle res = CurveStyle.LinearInterp;
            // LinearInterp is passed to EnumHelperUtil.GetEnumValue as the fallback value. The
            // initial assignment above is always overwritten.
            res = EnumHelperUtil.GetEnumValue<CurveStyle>(curveStyle, CurveStyle.LinearInterp);

            return res;
        }

        internal static string GetCurveStyleType(bool isCurveStyleFixed)
        {
            string str = "Variable";
            if (isCurveStyleFixed)
            {
                str = "Fixed";
            }

            return str;
        }

        /// <summary>
        /// Reads the token written by the bool overload above. Only "Fixed" (in any case) gives
        /// true.
        /// </summary>
        internal static bool GetCurveStyleType(string curveStyleType)
        {
            bool res = false;
            string str = "Fixed";
            if (string.Equals(curveStyleType, str, StringComparison.InvariantCultureIgnoreCase))
            {
                res = true;
            }

            return res;

        }

        /// <summary>
        /// Uses the same rule as GetMasterGap(string): a case-insensitive "Fixed" gives true.
        /// </summary>
        internal static bool GetMasterGapType(string masterGapType)
        {
            bool res = false;
            string str = "Fixed";
            if (string.Equals(masterGapType, str, StringComparison.InvariantCultureIgnoreCase))
            {
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Gets the ECAM model from the main ECAMModel.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Null if there is no such model.</returns>
        public static ECAMMultiTablesModel GetEcamModelByPath(ECAMMainModel mainModel, string path, TargetModel target)
        {
            // Returns the first model whose device name equals the target's name and whose
            // FilePath is exactly equal to path (ordinal, case-sensitive). Null entries in a
            // device's list are skipped.
            if (mainModel != null && target != null)
            {
                foreach (var pair in mainModel.DevicesTables)
                {
                    if (pair.Key.Name == target.Name)
                    {
                        foreach (var ecam in pair.Value)
                        {
                            if (ecam != null)
                            {
                                if (ecam.FilePath == path)
                                {
                                    return ecam;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the cam file name.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        public static string BuildCamFileName(ECAMMainModel model, ECAMTableModel table)
        {
            // Returns an empty string when model or table is null.
            string fileName = string.Empty;
            if (model != null && table != null)
            {
                // The sheet name is cut to 20 characters. For example, a 25-character sheet name
                // such as "ProductionLineSheetAlpha1" keeps only its first 20,
                // "ProductionLineSheetA".
                string fileNameFront = model.CurrentSheetModel.GetNameWithoutExtension();
                if (fileNameFront.Length > 20)
                {
                    fileNameFront = fileNameFront.Substring(0, 20);
                }

                // Drops the first TablePrefix.Length characters of the table name before
                // formatting it with the TName resource. For example, with a 5-character prefix,
                // "TableX" keeps "X".
                string tableName = string.Format(Resource1.TName, table.Name.Substring(Resource1.TablePrefix.Length));
                string extension = ".gcx";
                // With no file path the sheet is treated as ".gcx". Any other extension, such as
                // ".dcx", puts "X" in the name instead of "G", giving "<front>.<table>.X.cam".
                if (!string.IsNullOrEmpty(model.CurrentSheetModel.FilePath))
                {
                    extension = System.IO.Path.GetExtension(model.CurrentSheetModel.FilePath).ToLower();
                }
                fileName = string.Format("{0}.{1}.{2}.cam", fileNameFront, tableName, extension == ".gcx" ? "G" : "X");
            }

            return fileName;
        }

        internal static string GetTableView(ECAMTableModel table)
        {
            // A null table reports "Design".
            string mode = "Design";
            if (table != null)
            {
                if (!table.IsRawDataView)
                {
                    mode = "Design";
                }
                else
                {
                    mode = "Raw-Data-View";
                }
            }

            return mode;

        }

        /// <summary>
        /// Reads the token written by GetTableView. Only "Raw-Data-View" (in any case) gives false,
        /// so null or unknown text counts as design mode.
        /// </summary>
        internal static bool IsDesignMode(this string tableViewMode)
        {
            bool res = true;
            if (string.Equals("Raw-Data-View", tableViewMode, StringComparison.InvariantCultureIgnoreCase))
            {
                res = false;
            }

            return res;
        }

        #region Data Members
        /// <summary>
        /// Used only by GetWorkMode to report work-mode text it can't parse.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SerializationUtils));
        #endregion
    }
}
