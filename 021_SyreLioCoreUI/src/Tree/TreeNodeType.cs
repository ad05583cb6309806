namespace SyreLio.Core.UI.Tree
{
    /// <summary>
    /// Enum for node types for view model
    /// </summary>
    public enum TreeNodeType
    {
        /// <summary>
        /// Values are implicit from 0 upwards; adding an entry in the middle changes every value
        /// after it.
        /// </summary>
        Workspace,              // 0
        DirectAccessDrive,
        GMAS,
        EtherCATNetwork,
        CANNetwork,
        GatewayRoot,
        GroupsRoot,
        EtherCATNetworkDrive,
        CANNetworkDrive,
        IOGMASNetwork,
        Gateway,

        GroupRoot,
        /// <summary>
        /// Position 12; the trailing comments record the numbers implicit values reach.
        /// </summary>
        GroupDrive,                    // 12 

        /// <summary>
        /// Value 13, the fallback for nodes whose type is not known.
        /// </summary>
        Unknown,                // 13

        Master,
        Slave,
        Inputs,
        Outputs,
        InputsValue,
        OutputsValue,           // 19

        DriveProject,
        Solution,
        SolutionProject,
        SolutionProgram,
        SingleDrive,
        /// <summary>
        /// Value 25; the IEC 61131 types that follow take 26 to 36.
        /// </summary>
        ActiveSolutionProgram,  // 25

        IEC61131Object,
        IEC61131ProjectsRoot,
        IEC61131Project,
        IEC61131Folder,
        IEC61131Program,
        IEC61131Graphics,
        IEC61131GlobalVariables,
        IEC61131GlobalDefines,
        IEC61131DataTypes,
        IEC61131Profiles,
        IEC61131Target,
        Project,
        Program,
        ActiveProgram,
        Target,
        Model,
        TreeNodeProject,
        TreeNodeProjectItem,
        TreeNodeDownloadedProg,
        TreeNodeCurrentDownloadedProg,
        TreeNodeTargetsFolder,
        Device,
        MultiAxisDevice,
        EASTable,
        Axis,
        GMASAxis,
        GMASAxes,
        /// <summary>
        /// The kind a diagnostics menu entry names when it applies to every node.
        /// </summary>
        Diagnostics,

        // The kinds the automated identification tree's check converter names.
        Plant,
        Weak,
        Gas,
        Motor,
        Non,
        Disconnect,
        Disable
    }
}
