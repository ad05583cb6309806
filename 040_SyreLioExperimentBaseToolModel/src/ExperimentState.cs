namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// State of an experiment run (ExperimentProcessModel.ExperimentState). Commands, the experiment
    /// thread and the ribbons read and set it; request states (RequestStop, RequestPause) are turned
    /// into real ones by the experiment thread. Members that callers spell differently share the
    /// value of the state they name.
    /// </summary>
    public enum ExperimentState
    {
        None = 0,
        Unknown,
        NoExperiment,
        NotStarted,
        Ready,
        Started,
        Running,
        RunningDone,
        ResumeRequested,
        RequestPause,
        PausedCanNotPause,
        Paused,
        RequestStop,
        NotStoppedCanNotStop,
        NotStopped,
        Stopping,
        StoppingAndContinue,
        SmoothStop,
        TempStop,
        Stopped,
        StoppedInMiddle,
        StoppedOnRun,
        StoppedOnRunWithAPointSelected,
        Aborted,
        Error,

        // Other spellings used by callers.
        NotRunning = NotStarted,
        Executing = Running,
        ExperimentRunning = Running,
        ExperimentPausing = RequestPause,
        WaitingToPause = PausedCanNotPause,
        ExperimentPause = Paused,
        ExperimentStopping = RequestStop,
        ExperimentSmoothStopping = SmoothStop,
        Stop = Stopped,
        ExperimentContinueFromRunningLine = StoppedInMiddle,
        USER_ABORTED = Aborted,
        Failed = Error,
        ERROR = Error,
    }
}
