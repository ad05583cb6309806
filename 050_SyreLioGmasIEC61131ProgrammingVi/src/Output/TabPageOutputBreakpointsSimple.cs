/*
 * Output page fixed to the Breakpoints output type; callers supply only the label, and
 * TabPageOutputSimple provides the rest.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class TabPageOutputBreakpointsSimple
                                : TabPageOutputSimple
    {
        public TabPageOutputBreakpointsSimple(string label)
            : base(label, OutputType.Breakpoints)
        {
        }
    }
}
