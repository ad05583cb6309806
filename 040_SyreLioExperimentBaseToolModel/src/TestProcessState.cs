namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// State of one experiment step's test (ExpStepResultModel.TestProcessState).
    /// </summary>
    public enum TestProcessState
    {
        NotRunning = 0,
        Running,
        Passed,
        PassWithWarning,
        Failed,

        // Other spellings used by callers.
        Success = Passed,
        Fail = Failed,
    }
}
