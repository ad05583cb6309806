/*
 * Names drive operation modes, from the position, velocity and current loops to stepper, gantry,
 * manual and PWM output modes, plus Invalid.
 */
namespace SyreLio.Tuner.Model
{
    public enum OperationModeEnum
    {
        Position,
        Velocity,
        Current,
        Stepper,
        Torque,
        Custom,
        FrictionIdentification,
        Gantry,
        HallSensor,
        Invalid,
        Manual,
        Normal,
        OPEN_LOOP,
        Selective,
        Dummy,
        MotionControlPWMSignMagnitude,
        MotionControlPWMOutputFrequency
    }
}
