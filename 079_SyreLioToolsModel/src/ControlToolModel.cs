/*
 * Holds a settable reference to the current tool, with no other behavior.
 */
using Microsoft.Practices.Prism.Commands;
using Spring.Context;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Tools.Model
{
    public class ControlToolModel
    {
        public IToolModel CurrentTool { get; set; }
    }
}
