using System;

namespace SyreLio.Core.Base.Interfaces
{
    /// <summary>
    /// Distinct bits, so values can combine; None is zero.
    /// </summary>
    [Flags]
    public enum IndicatorType
    {
        None = 0,
        BreakLine = 1,
        Breakpoint = 2,
        BreakpointDisabled = 4
    }
}
