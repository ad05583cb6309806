namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// The drive's operation mode.
    /// </summary>
    public enum OperationModeEnum
    {
        Position,
        Velocity,
        Current,
        Stepper
    }
}
