/*
 * Time follows None = 8, so Time is 9 and LowFrequencyVelocity is 13.
 */
namespace SyreLio.Tools.Model.SineTester
{
    public enum SineCommands
    {
        Current = 1,
        Velocity = 2,
        Position = 3,
        Yaw = 4,
        None = 8,
        Time,
        Disabled,
        QCurrent,
        SteadyStateVelocity,
        LowFrequencyVelocity
    }
}
