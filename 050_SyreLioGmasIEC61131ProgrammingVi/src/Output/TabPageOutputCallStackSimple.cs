/*
 * Output page fixed to the CallStack output type, with the label supplied by the caller.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class TabPageOutputCallStackSimple
                                : TabPageOutputSimple
    {
        public TabPageOutputCallStackSimple(string label)
            : base(label, OutputType.CallStack)
        {
        }
    }
}
