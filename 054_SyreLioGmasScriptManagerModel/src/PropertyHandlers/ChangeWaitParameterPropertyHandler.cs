/*
 * Shows or hides the ParameterArrIndex property depending on whether the chosen script parameter
 * is an array, and resets the index to 0 when it is hidden. A refresh is requested only when the
 * index's visibility actually flips.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeWaitParameterPropertyHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            var parameterNumber = propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex");
            var toValue = propertyList.FirstOrDefault(x => x.Name == "WaitedValue");

            if (toValue == null)
                toValue = propertyList.FirstOrDefault(x => x.Name == "WaitUntilValue");

            // The visibility before the change is kept so that refresh can be set only when it
            // differs afterwards.
            var oldValue = parameterNumber.IsPropertyVisible;
            var parameterChangedProperty = changedProperty as ParameterPropItem;

            // All the null checks must pass and the parameter model must report IsArray for the
            // index to be shown; any other outcome takes the else branch.
            if (parameterChangedProperty != null && parameterChangedProperty.Value != null && parameterChangedProperty.IsPropertyVisible
                && parameterChangedProperty.Value.Value != null && (parameterChangedProperty.Value.Value as ScriptParameterModel).IsArray)
            {
                parameterNumber.FromHandler = true;
                parameterNumber.IsPropertyVisible = true; 
                parameterNumber.FromHandler = false;
            }
            else
            {
                parameterNumber.IsPropertyVisible = false;
                //Setting Array index to zero while visible false
                //The Array index should always reset when the script parameter chnaged not due to current change of Array index. so we can check the changed property is param and visible
                if (parameterChangedProperty.IsPropertyVisible)
                {
                    parameterNumber.FromHandler = true;
                    parameterNumber.SetValue(0);
                    parameterNumber.FromHandler = false;
                }
            }

            // Example: the index was hidden and an array parameter is now chosen, so visibility
            // goes from false to true and refresh is true; choosing a second array parameter
            // leaves it true and refresh false.
            if (parameterNumber.IsPropertyVisible != oldValue)
            {
                refresh = true;
            }
        }
    }
}
