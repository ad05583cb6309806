namespace SyreLio.Core.UI.WPF.UserUnits
{
    /// <summary>
    /// Enum that represents the type of the deliver user unit converter parameters
    /// </summary>
    public enum DispalyUnitsType
    {
        /// <summary>
        /// Explicit values fix each quantity as position followed by its successive time
        /// derivatives.
        /// </summary>
        Position = 0,
        Velocity = 1,
        Acceleration = 2,
        Jerk = 3,

        /// <summary>
        /// Other names callers use for the same four quantities.
        /// </summary>
        Displacement = Position,
        UserUnitsOnly = Position,
        Speed = Velocity,
        VelocityRate = Velocity,
        UserPerSecUnits = Velocity,
        AbsoluteVelocity = Velocity,
        UserPerSecPowerUnits = Acceleration,
        AbsoluteAccelerationDeceleration = Acceleration,
        UserPerSecPower3Units = Jerk,
        AbsoluteJerk = Jerk
    }
}
