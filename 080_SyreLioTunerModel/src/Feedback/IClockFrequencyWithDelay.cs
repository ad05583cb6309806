/*
 * Contract for a feedback with a selectable clock frequency and a first-clock delay.
 */
namespace SyreLio.Tuner.Model.Feedback
{
    public interface IClockFrequencyWithDelay
    {
        ClockFrequency ClockFrequency { get; set; }

        double FirstClockDelay { get; set; }
    }
}
