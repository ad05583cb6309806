/*
 * Collects, as constants in one static class, the fixed element, attribute and value names used
 * when ECAM data is written to or read from XML and CSV. The class also holds format strings that
 * build numbered names and data rows. An enum chooses whether serializer problems are shown in the
 * UI or raised as exceptions. The IECAMSerializer interface defines loading into a main model and
 * saving from either a main model or a multi-table model, with each call reporting success as a
 * bool.
 */
using SyreLio.Target.Model;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    /// <summary>
    /// Describes the way the serializer will respond to errors or alerts.
    /// </summary>
    public enum ECAMSerializerErrorMethod
    {
        ShowUiErrors,
        ThrowException
    }

    /// <summary>
    /// A class to hold the strings used for named nodes and atttribute values.
    /// </summary>
    public static class ECAM_Strings
    {
        /// <summary>
        /// noNamespaceSchemaLocation matches the local name of the XML Schema instance attribute of
        /// that name; the root and schema-file names sit beside it.
        /// </summary>
        public const string Root = "root";
        public const string noNamespaceSchemaLocation = "noNamespaceSchemaLocation";
        public const string proposed_xsd = "proposed.xsd";

        public const string File_Description = "FILE_DESCRIPTION";
        public const string Name = "NAME";
        /// <summary>
        /// The two description values differ only in the target word, GMAS or Drive, so any string
        /// comparison against them must match spacing and case exactly.
        /// </summary>
        public const string GMAS_FileDescriptionNameValue = "EAS to GMAS ECAM XML data";
        public const string Drive_FileDescriptionNameValue = "EAS to Drive ECAM XML data";

        /// <summary>
        /// VERSION and Version differ only by case, and XML names are case-sensitive, so they count
        /// as two different names.
        /// </summary>
        public const string VERSION = "VERSION";
        public const string Version = "Version";

        public const string Resources = "RESOURCES";
        public const string ECAM_General_data = "ECAM General data";
        public const string ECAM_File_Header = "ECAM Table Editor";
        public const string ECAM_Header = "ECAM_Header";
        public const string Dimension = "dimension";

        public const string Tables = "Tables";
        public const string Category = "CATEGORY";

        /// <summary>
        /// With string.Format and 3, this gives "Table3", the next one gives "Table 3", and
        /// DataNameFormat gives "Data3".
        /// </summary>
        public const string TableNameFormat = "Table{0}";
        public const string NiceTableNameFormat = "Table {0}";
        public const string DataNameFormat = "Data{0}";
        public const string Data = "Data";
        /// <summary>
        /// With 1.5 and 2, this gives "1.5, 2"; the three-value form adds one more comma-separated
        /// item, as in "1.5, 2, 0".
        /// </summary>
        public const string DataValueFormat2 = "{0}, {1}";
        public const string DataValueFormat3 = "{0}, {1}, {2}";

        public const string EAS_Activation_Settings = "EAS-Activation-Settings";
        // General settings resource
        public const string General_Settings = "General-Settings";
        public const string Table_Count = "Table-Count";
        public const string Master_Axis = "Master-Axis";
        /// <summary>
        /// Unlike most names here, these four use underscores rather than hyphens, so each must be
        /// used exactly as written.
        /// </summary>
        public const string Curve_Data = "Curve_Data";
        public const string fixed_gap = "fixed_gap";
        public const string Number_Vals = "Number_Vals";
        public const string Number_Data = "Number_Data";
        public const string Master_Units = "Master-Units";
        public const string Common_Master_Points = "Common-Master-Points";
        public const string Common_Table_Points = "Common-Table-Points";
        public const string View_All_Table_Plots = "View-All-Table-Plots";

        public const string Table_Activation_Settings = "Table-Activation-Settings";
        public const string Data_Resource = "Data-Resource";

        public const string Relative_Master_Pts = "Relative-Master-Pts";
        public const string Relative_Slave_Pts = "Relative-Slave-Pts";

        public const string Master_Gap_Type = "Master-Gap-Type";
        public const string Master_Gap_Value = "Master-Gap-Value";
        public const string Raw_Data_Master_Gap_Type = "Raw-Data-Master-Gap-Type";
        public const string Raw_Data_Master_Gap_Value = "Raw-Data-Master-Gap";


        public const string Slave_Axis = "Slave-Axis";
        public const string Slave_Units = "Slave-Units";
        public const string Master_Offset = "Master-Offset";
        public const string Slave_Offset = "Slave-Offset";
        public const string Master_Scaling = "Master-Scaling";
        public const string Slave_Scaling = "Slave-Scaling";

        public const string Master_Sync_Pos = "Master-Sync-Pos";
        public const string Master_Value_Source = "Master-Value-Source";
        public const string Curve_Style = "Curve-Style";
        public const string Curve_Style_Type = "Curve-Style-Type";
        public const string ECAM_Work_Mode = "ECAM-Work-Mode";
        public const string Use_Auto_Offset = "Use-Auto-Offset";

        // Motion Parameters settings resource
        public const string Max_Velocity = "Max-Velocity";
        public const string Max_Acc = "Max-Acc";
        public const string Max_Jerk = "Max-Jerk";
        public const string Show_Upper_Limits = "Show-Upper-Limits";

        // CSV user ECAM file format values (and GMAS serialization attribute names)
        public const string ECAM_Mode = "ECAM mode";
        public const string ECAM_dimension = "ECAM dimension";
        public const string ECAM_num_of_pts = "ECAM num of pts";
        public const string ECAM_cyclic = "ECAM cyclic";
        public const string ECAM_pos_absolute = "ECAM pos absolute";
        public const string ECAM_fixed_gap = "ECAM fixed gap";
        public const string ECAM_data_start = "ECAM data start";
        public const string ECAM_data_end = "ECAM data end";

        // table data resource names
        public const string TableData = "Table-Data";
        public const string Input_Ratio_Numerator = "Input-Ratio-Numerator";
        public const string Input_Ratio_Denominator = "Input-Ratio-Denominator";
        public const string First_ET_Index = "First-ET-Index";
        public const string Last_ET_Index = "Last-ET-Index";
        public const string NumberOfRows = "Nuber-Of-Rows"; // sic.
        public const string Starting_Position = "Starting-Position";
        public const string Last_Gap_Shortening = "Last-Gap-Shortening";
        public const string Interpolation_Type = "Interpolation-Type";
        public const string Index_Search_Mode = "Index-Search-Mode";
        public const string Periodical = "Periodical";
        public const string Non_Periodical = "Non-Periodical";
        public const string Linear = "Linear";
        public const string Fixed = "Fixed";
        public const string Variable = "Variable";
        public const string Quadratic = "Quadratic";
        public const string Incremental = "Incremental";
        public const string Direct = "Direct";
        public const string General = "General";
        public const string FilePath = "FilePath";
        public const string SelectedIndex = "SelectedIndex";

        // GMAS table fields
        public const string Index = "Index";
        public const string Master_Position = "Master Position";
        public const string Slave_Position = "Slave Position";
        public const string Pitch = "Pitch";

        public const string TargetType = "Target Type";
        public const string DriveTarget = "Drive";
        public const string GMASTarget = "GMAS";

        public const string ActiveTable = "Active-Table";

        public const string MasterValueSource_Target = "Target-Position";
        public const string MasterValueSource_Actual = "Actual-Position";
        public const string MasterValueSource_Auxiliary = "Auxiliary-Position";
        /// <summary>
        /// Six placeholders, each preceded by a tab: values 1 to 6 give a tab, 1, a tab, 2 and so
        /// on up to 6. The result has a leading tab and no trailing one.
        /// </summary>
        public const string DriveDesignRowFormat = "\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}";

        // More resources names
        public const string MasterSpeed = "Master-Speed";
        public const string TableView = "Table-View";
        public const string DesignView = "Design";
        public const string RawDataView = "Raw-Data-View";
    }

    /// <summary>
    /// Load receives a target model alongside the main model, while both Save overloads take only
    /// the path and the model to write.
    /// </summary>
    public interface IECAMSerializer
    {
        bool Load(string path, ECAMMainModel mainModel, TargetModel target);
        bool Save(string path, ECAMMainModel mainModel);
        /// <summary>
        /// The overload is chosen by the argument's compile-time type, ECAMMainModel or
        /// ECAMMultiTablesModel.
        /// </summary>
        bool Save(string path, ECAMMultiTablesModel multiTables);

        bool UserAction { get; set; }
        /// <summary>
        /// Selects between the two responses declared in ECAMSerializerErrorMethod at the top of
        /// this file.
        /// </summary>
        ECAMSerializerErrorMethod ErrorMethodology { get; set; }
    }
}
