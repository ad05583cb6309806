/*
 * Feedback arrangements; the first six are fixed at 0 to 5, and SensorLessStepper onward take 6 to
 * 11 by position.
 */
namespace SyreLio.Tuner.Model
{
    public enum SingleFeedbackEnum
    {
        RotaryFeedbackOnMotor = 0,
        RotaryFeedbackOnLoad = 1,
        LinearFeedbackOnMotor = 2,
        LinearFeedbackOnLoad = 3,
        RotaryFeedback = 4,
        LinearFeedback = 5,
        SensorLessStepper,
        No_Feedback,
        Dual_Motor_side,
        Motor_side,
        NotSelected,
        Load_side
    }
}
