/*
 * Says whether the motor and load each carry rotary or linear feedback.
 */
namespace SyreLio.Tuner.Model
{
    public enum DualFeedbackEnum
    {
        RotaryFeedbackOnMotorRotaryFeedbackOnLoad,
        RotaryFeedbackOnMotorLinearFeedbackOnLoad, 
        LinearFeedbackOnMotorLinearFeedbackOnLoad
    }
}
