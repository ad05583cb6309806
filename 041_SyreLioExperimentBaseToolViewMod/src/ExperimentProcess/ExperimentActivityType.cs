namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess
{
    /// <summary>
    /// The kind of activity whose start is reported to IProcessProgressManager.UpdateActivityStart.
    /// </summary>
    public enum ExperimentActivityType
    {
        Other = 0,
        BeforeExperiment,
        MoveToBasePositions,
        MovingToBasePosition,
        TargetMotion,
        ExperimentStep,
    }
}
