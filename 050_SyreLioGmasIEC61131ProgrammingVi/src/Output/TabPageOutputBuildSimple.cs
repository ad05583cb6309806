/*
 * Two output pages, one for Build and one for Runtime output; each passes the caller's label and a
 * fixed OutputType to TabPageOutputSimple.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class TabPageOutputBuildSimple
                                : TabPageOutputSimple
    {
        public TabPageOutputBuildSimple(string label)
            : base(label, OutputType.Build)
        {
        }
    }


    public class TabPageOutputRuntimeSimple : TabPageOutputSimple
    {
        public TabPageOutputRuntimeSimple(string label)
            : base(label, OutputType.Runtime)
        {
        }
    }
}
