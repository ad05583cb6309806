using System;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// Each value is a single bit, so flags can be combined; none of them is zero.
    /// </summary>
    [Flags]
    public enum Difference
    {
        Equal = 0x01,
        Different = 0x02,
        Added = 0x04,

        // Names the comparison commands and views use for the same two flags.
        Modified = Different,
        DataIsDifferent = Different,
        Missing = Added,
    }
}
