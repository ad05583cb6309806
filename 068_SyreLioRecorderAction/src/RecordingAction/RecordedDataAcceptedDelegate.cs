namespace SyreLio.Recorder.Action.RecordingAction
{
    /// <summary>
    /// Raised by a recorder BL once the recorded data has been read from the target and accepted.
    /// </summary>
    public delegate void RecordedDataAcceptedDelegate();
}
