/*
 * Holds string constants in two spellings: space-separated labels such as "Show Upper Limits", and
 * hyphenated counterparts such as "Show-Upper-Limits" that contain no spaces and so are valid XML
 * names. Most labels have a hyphenated partner with matching words, though some members, such as
 * DoubleArray, have none.
 */
namespace SyreLio.PathEditor.ViewModel
{
    /// <summary>
    /// Every member is a const, so its value is copied into calling assemblies at compile time, and
    /// changing a value here needs those callers rebuilt to see it.
    /// </summary>
    public static class PathEditorStrings
    {
        /// <summary>
        /// The labels from here to CycleTime contain spaces, which XML names do not allow, so they
        /// cannot serve as element or attribute names.
        /// </summary>
        public const string MaestroPathSimulation = "Maestro Path Simulation";
        public const string Version = "Version";
        public const string Settings = "Settings";
        public const string ShowUpperLimits = "Show Upper Limits";
        public const string Resolution = "Resolution";
        public const string AxisCollectionChartSettings = "Axis Collection Charts Settings";
        public const string VectorChartSettings = "Vector Chart Settings";
        public const string SelectedAxes = "Selected Axes";
        public const string PositionChartSettings = "Position Chart Settings";
        public const string ChartDimension = "Chart Dimension";
        public const string XAxis = "X Axis";
        public const string YAxis = "Y Axis";
        public const string ZAxis = "Z Axis";
        public const string RowIndex = "Row Index";
        public const string Comment = "Comment";
        public const string Execute = "Execute";
        public const string Wait = "Wait";
        public const string Target = "Target";
        public const string NumOfAxes = "Num Of Axes";
        public const string MotionCommand = "Motion Command";
        public const string StartPosition = "Start Position";
        public const string CommandProperties = "Command Properties";
        public const string CommandName = "Command Name";
        public const string GroupName = "Group Name";
        public const string Group = "Group";
        /// <summary>
        /// The value spells a .NET type name as text, with brackets that XML names also do not
        /// allow.
        /// </summary>
        public const string DoubleArray = "Double[]";

        /// <summary>
        /// These two repeat the values of MaestroPathSimulation and Version exactly, so comparisons
        /// treat each pair as the same string until one side is edited.
        /// </summary>
        public const string PathSimulation_File_Header = "Maestro Path Simulation";
        public const string PathSimulation_File_Version = "Version";
        public const string VectorName = "Vector Name";
        public const string ShowVectorProjections = "Show Vector Projections";
        /// <summary>
        /// The value drops the word Use from the member name, matching the hyphenated
        /// Use_Default_Limits further down.
        /// </summary>
        public const string UseDefaultLimits = "Default Limits";
        public const string TakeLimitsFromFilePath = "Take Limits From File Path";
        public const string UseTargetCycleTime = "Use Target Cycle Time";
        public const string CycleTime = "Cycle Time";

        /// <summary>
        /// From here to the end every value uses hyphens instead of spaces, so any text compared
        /// against these must match that spelling exactly.
        /// </summary>
        public const string Path_Simulation_Settings = "Path-Simulation-Settings";

        public const string Axis_Collection_Charts_Settings = "Axis-Collection-Charts-Settings";

        public const string Vector_Charts_Settings = "Vector-Charts-Settings";
        public const string General = "General";
        public const string Show_Upper_Limits = "Show-Upper-Limits";

        public const string Group_Chart_Settings = "Group-Chart-Settings";
        public const string Selected_Axes = "Selected-Axes";
        public const string Is_Group = "Is-Group";
        public const string Num_Of_Axes = "Num-Of-Axes";
        public const string Axis_Name = "Axis-Name";

        public const string Vector_Name = "Vector-Name";
        public const string Show_Vector_Projections = "Show-Vector-Projections";

        public const string Position_Chart_Settings = "Position-Chart-Settings";
        public const string Chart_Dimension = "Chart-Dimension";
        public const string X_Axis = "X-Axis";
        public const string Y_Axis = "Y-Axis";
        public const string Z_Axis = "Z-Axis";

        public const string Table_Rows = "Table-Rows";
        public const string Row = "Row";
        public const string Index = "Index";
        public const string Motion_Command = "Motion-Command";
        public const string Start_Position = "Start-Position";
        public const string Start_Positions = "Start-Positions";
        public const string ID = "ID";

        /// <summary>
        /// The member name differs from its value, which is the single word Name.
        /// </summary>
        public const string PropItem_Name = "Name";
        public const string Prop_Item = "Prop-Item";

        public const string Use_Default_Limits = "Default-Limits";
        public const string Take_Limits_From_File_Path = "Take-Limits-From-File-Path";
        public const string Use_Target_Cycle_Time = "Use-Target-Cycle-Time";
        public const string Cycle_Time = "Cycle-Time";
    }
}
