/*
 * Lists how a motor drives its load: rotary or linear, with gear, screw, belt or rack and pinion,
 * plus backdrive, vertical, wedge and locked-transmission cases.
 */
namespace SyreLio.Tuner.Model
{
    public enum ElectroMechanicalEnum
    {
        RotaryMotorRotaryLoad,
        RotaryMotorRotaryLoadWithGear,
        RotaryMotorLinearLoadScrew,
        RotaryMotorLinearLoadBeltOrRackPinion,
        LinearMotorLinearLoad,
        LinearMotorLinearLoadWithGear,
        Backdrive,
        Vertical_Load,
        Wedge,
        TransmissionLocked,
        NoNoElectroMechanical,
        LinearMotorHall
    }
}
