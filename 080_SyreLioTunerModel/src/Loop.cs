/*
 * Lists the control loops a tuning step targets; sample times are looked up per loop value.
 */
namespace SyreLio.Tuner.Model
{
    public enum Loop
    {
        Current,
        Velocity,
        Position,
        Gantry
    }
}
