/*
 * Breakpoint kinds: a plain breakpoint (1) and a tracepoint (3).
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public enum BreakpointType : int
    {
        Breakpoint     = 1,
        Tracepoint     = 3
    }
}
