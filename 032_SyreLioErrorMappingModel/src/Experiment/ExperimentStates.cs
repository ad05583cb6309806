namespace SyreLio.ErrorMapping.Model.Experiment
{
    /// <summary>
    /// State of an experiment or verification run.
    /// </summary>
    public enum ExperimentStates
    {
        NotApplicable,
        StartUp,
        Idle,
        InProgress,
        Pause,
        Finished
    }
}
