/*
 * Shows the Variable property only while the changed boolean property is false, and always asks
 * for a refresh.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeVariableVisibilityHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            var variableProp = propertyList.FirstOrDefault(x => x.Name == "Variable");
            // A change to a property that is not a bool leaves Variable as it is.
            if (variableProp != null && changedProperty is PropItem<bool>)
            {
                variableProp.FromHandler = true;
                variableProp.IsPropertyVisible = !(changedProperty as PropItem<bool>).Value;
                variableProp.FromHandler = false;
            }

            refresh = true;
        }
    }
}
