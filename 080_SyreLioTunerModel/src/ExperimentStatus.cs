/*
 * Lists the ways a recording experiment can end, including errors and cancellation.
 */
namespace SyreLio.Tuner.Model
{
    public enum ExperimentStatus
    {
        RecordingError,
        RecordingCanceled,
        AcceptingError,
        RecorderFinished,
        ExperimentAborted
    }
}
