/*
 * Pairs a script command with the axis property item that changed in it, and publishes that pair
 * as the payload of a Prism composite presentation event.
 */
using SyreLio.GmasScriptManager.Model.Commands;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.GmasScriptManager.Model
{
    public class AxisPropItemChangedEventData
    {
        public AxisPropItemChangedEventData(ScriptCommand scriptCommand, AxisPropItem axisPropItem)
        {
            AxisPropItem = axisPropItem;
            ScriptCommand = scriptCommand;
        }

        public AxisPropItem AxisPropItem { get; set; }

        public ScriptCommand ScriptCommand { get; set; }
    }

    public class AxisPropItemChangedEvent : CompositePresentationEvent<AxisPropItemChangedEventData>
    {

    }
}
