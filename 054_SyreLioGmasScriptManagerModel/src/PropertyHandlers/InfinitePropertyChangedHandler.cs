/*
 * Shows the "Timeout" property only while the changed boolean property is false, and reports that
 * the grid needs a refresh.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class InfinitePropertyChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;

            IPropItem timeoutProperty = propertyList.FirstOrDefault(x => x.Name == "Timeout");
            // If the changed property is of another type, or the list has no "Timeout", nothing
            // changes and refresh stays false.
            if (timeoutProperty != null && changedProperty is PropItem<bool>)
            {
                var InfiniteProperty = changedProperty as PropItem<bool>;
                // FromHandler is raised only around the visibility change and is cleared right
                // after it.
                timeoutProperty.FromHandler = true;
                refresh = true;
                timeoutProperty.IsPropertyVisible = !InfiniteProperty.Value;
                timeoutProperty.FromHandler = false;
            }
        }
    }
}
