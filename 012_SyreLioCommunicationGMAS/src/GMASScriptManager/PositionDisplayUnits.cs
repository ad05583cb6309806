namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    #region Arguments enums

    /// <summary>
    /// Explicit codes fix each value; they are the codes of the target's display units.
    /// </summary>
    public enum PositionDisplayUnits
    {
        NoConversion = 0x0000,
        Micrometers = 0x0001,
        Millimeters = 0x0002,
        Inches = 0x0003,
        Degrees = 0x0004,
        Radians = 0x0005,
        Other = 0x0006,
        Asterisk = 0x0008,
        Counts = 0x0007
    }
    #endregion
}
