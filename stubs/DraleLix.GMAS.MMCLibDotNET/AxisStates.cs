// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET, whose callers also name
// its GMASLib namespace): the state bits of a slave in MMCComStatisticsEx.pucAxesState.
namespace GMASLib
{
    /// <summary>
    /// The fieldbus state a slave reports, one bit each. Init, PreOP, SafeOP and Operational are
    /// the link layer state codes (see LinkLayerState); the in-memory bus reports only PreOP and
    /// Operational, never Boot or Offline.
    /// </summary>
    public enum AxisStates : ushort
    {
        Init = 0x01,
        PreOP = 0x02,
        SafeOP = 0x04,
        Operational = 0x08,
        Boot = 0x10,
        Offline = 0x20,
    }
}
