/*
 * Lists the external reference options: none, position, velocity or current.
 */
namespace SyreLio.Tuner.Model
{
    public enum ExternalInputReferenceEnum
    {
        None,
        Position,
        Velocity,
        Current
    }
}
