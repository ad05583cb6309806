namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Saved recorder settings that the available resolutions can be built from when the tool is
    /// not connected to a live target (see <see cref="InitAvailableResolutionsAction"/>).
    /// </summary>
    public interface IRecorderSettings
    {
        /// <summary>
        /// Cycle time of the target, in microseconds.
        /// </summary>
        uint CycleTime { get; }
    }
}
