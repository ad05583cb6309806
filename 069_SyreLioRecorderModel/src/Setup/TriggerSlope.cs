/*
 * Values start at two, so default(TriggerSlope), zero, matches no named slope.
 */
namespace SyreLio.Recorder.Model.Setup
{
    public enum TriggerSlope
    {
        Positive = 2,
        Negative = 3,
        Window = 4
    }
}
