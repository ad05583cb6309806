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
        Jerk = 3
    }
}
