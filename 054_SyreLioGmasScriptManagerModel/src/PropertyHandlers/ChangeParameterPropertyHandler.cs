/*
 * Shows the array-index property that belongs to a parameter property only when the selected
 * parameter is an array, and resets the index to 0 when hiding it. The index property is found by
 * name from the digits in the changed property's name. refresh is true only when the index's
 * visibility actually changed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeParameterPropertyHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            
            refresh = false;
            // Takes the first run of digits. Example: "Parameter2" gives "2" and the index
            // property "ParameterIndex2", while a name without digits gives "" and keeps
            // "ParameterArrIndex".
            var number = Regex.Match(changedProperty.Name, @"\d+").Value;
            var parameterIndex = "ParameterArrIndex";
            if (!string.IsNullOrEmpty(number))
            {
                parameterIndex = "ParameterIndex" + number;
            }

            var parameterIndexProp = propertyList.FirstOrDefault(x => x.Name == parameterIndex);
            var parameterValueProp = propertyList.FirstOrDefault(x => x.Name == "Value" + number);

            // The index property must exist in the list, since it is used without a null check.
            var oldVisible = parameterIndexProp.IsPropertyVisible;

            var paramProperty = changedProperty as ParameterPropItem;
            if (paramProperty != null && paramProperty.Value != null && paramProperty.IsPropertyVisible && paramProperty.Value.Value != null && (paramProperty.Value.Value as ScriptParameterModel).IsArray)
            {
                parameterIndexProp.FromHandler = true;
                parameterIndexProp.IsPropertyVisible = true;
                parameterIndexProp.FromHandler = false;
            }
            else
            {
                parameterIndexProp.IsPropertyVisible = false;
                // The index is reset to 0 only while the parameter itself is visible, so a hidden
                // parameter keeps its stored index.
                if (paramProperty.IsPropertyVisible)
                {
                    parameterIndexProp.FromHandler = true;
                    parameterIndexProp.SetValue(0);
                    parameterIndexProp.FromHandler = false;
                }
            }
            if (parameterIndexProp.IsPropertyVisible != oldVisible)
            {
                refresh = true;
            }
        }
    }
}
