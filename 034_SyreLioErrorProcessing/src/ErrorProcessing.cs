namespace SyreLio.ErrorProcessing
{
    /// <summary>
    /// Unknown is first, so it is the value zero and the default of an unassigned field.
    /// </summary>
    public enum DeviceFamilyType
    {
        Unknown,
        GMAS,
        DriveGold,
        DrivePlatinum,
        DriveSimplIQ
    }

    /// <summary>
    /// Values follow declaration order from zero; inserting or reordering members changes the
    /// number of every later member.
    /// </summary>
    public enum MessageCategoryEnum
    {
        Communication,
        Download,
        DriveProgramming,
        EtherCAT,
        FileSystem,
        GmasProgramming,
        Modbus,
        Recorder,
        Tuner,
        Workspace,
        Motion,
        Global,
        ParameterExplorer,
        GmasScriptManager,
        ErrorMapping,
        ApplicationTools,
        ExperimentTools,
        EcamTableEditor,
        PathEditor,
        WorkspaceFilesDownload,
        MaestroStatusViewer
    }
}
