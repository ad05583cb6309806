/*
 * States for motion limits versus modulo handling, including 32-bit modulo, disabled and error.
 */
namespace SyreLio.Tuner.Model
{
    public enum MotionLimitsAndModuloState
    {
        Error,
        MotionLimits,
        Modulo,
        Modulo32bit,
        DisableMode
    }
}
