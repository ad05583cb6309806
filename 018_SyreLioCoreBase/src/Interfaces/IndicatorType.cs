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
        BreakpointDisabled = 4,

        // The margin's names for the same marks: the arrow on the line where execution stopped,
        // the red dot of a breakpoint, both on one line, and the gray dot of one not in force.
        Arrow = BreakLine,
        Error = Breakpoint,
        ErrorArrow = Arrow | Error,
        DisabledError = BreakpointDisabled,

        // The editor marks the line it stopped at with BreakPoint; the debugger marks a
        // breakpoint the drive refused with BreakpointError and one it has not yet confirmed with
        // BreakpointPending.
        BreakPoint = Arrow,
        BreakpointError = Error,
        BreakpointPending = DisabledError
    }
}
