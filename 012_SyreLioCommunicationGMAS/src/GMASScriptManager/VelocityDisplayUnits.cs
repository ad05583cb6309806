/*
 * Enumerates velocity display units, each with a fixed explicit code.
 */
namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    #region Arguments enums

    public enum VelocityDisplayUnits
    {
        NoConversion = 0x0000,
        MicrometersPerSec = 0x0001,
        MillimetersPerSec = 0x0002,
        InchesPerSec = 0x0003,
        DegreesPerSec = 0x0004,
        RadiansPerSec = 0x0005,
        RoundsPerMinute = 0x0006,
        RoundsPerSec = 0x0007,
        Other = 0x0008,
        /// <summary>
        /// Declared before Counts yet coded after it; codes, not order, set each value.
        /// </summary>
        Asterisk = 0x000A,
        Counts = 0x0009
    }
    #endregion
}
