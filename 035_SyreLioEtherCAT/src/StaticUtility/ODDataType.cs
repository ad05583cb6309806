namespace SyreLio.EtherCAT.StaticUtility
{
    /// <summary>
    /// Codes jump from eight to sixteen and skip twenty-three; STRING is nine despite being listed
    /// last.
    /// </summary>
    public enum ODDataType
    {
        BITARR = 0,
        BOOL = 1,
        SINT = 2,
        INT = 3,
        DINT = 4,
        USINT = 5,
        UINT = 6,
        UDINT = 7,
        REAL = 8,
        INT24 = 16,
        LREAL = 17,
        INT40 = 18,
        INT48 = 19,
        INT56 = 20,
        LINT = 21,
        UINT24 = 22,
        UINT40 = 24,
        UINT48 = 25,
        UINT56 = 26,
        ULINT = 27,        
        STRING = 9,
        // Not CoE codes (those above are): kept clear of them so that a code read from a slave
        // never takes one of these names.
        Unknown = 0x100,
        BITARR16,
        BITARR40,
        BITARR48,
        BITARR56,
        BITARR64



    }
}
