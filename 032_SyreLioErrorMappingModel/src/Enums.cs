namespace SyreLio.ErrorMapping.Model
{
    /// <summary>
    /// The tab or table that an error table model is shown in.
    /// </summary>
    public enum TabEnum
    {
        NotApplicable,
        Editing,
        Experiment,
        SES,
        XTable,
        YTable,
        FileMappingNewMappingTab,
        ExperimentTab
    }

    /// <summary>
    /// Which end of the table the experiment starts from.
    /// </summary>
    public enum PositionEnum
    {
        StartPosition,
        EndPosition
    }

    /// <summary>
    /// What the measuring device is connected to during an experiment.
    /// </summary>
    public enum ConnectionTypeEnum
    {
        ToRefDevice,
        ToLinearEncoder
    }
}
