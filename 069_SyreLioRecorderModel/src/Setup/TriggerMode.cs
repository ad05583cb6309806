/*
 * Enumerates trigger modes with explicit integer values running from zero to seven.
 */
namespace SyreLio.Recorder.Model.Setup
{
    public enum TriggerMode
    {
        Manual = 0,
        Normal = 1,
        Automatic = 2,
        Single = 3,
        Oscilloscope = 4,
        CircularBuffer = 5,
        Posttrigger = 6,
        DefinedSamples = 7
    }
}
