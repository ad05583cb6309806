/*
 * Reacts to a change of an axis property whose value is a group target. It copies the group's axis
 * count into the NumAxes property and limits every array property to show that many elements. It
 * asks for a refresh only when at least one array property was found.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class AxisNamePropertyChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;

            if (changedProperty is AxisPropItem && changedProperty.GetValue() is ScriptTargetModel)
            {
                var targetModel = (ScriptTargetModel)changedProperty.GetValue();

                // Single-axis targets leave the grid untouched, and refresh stays false.
                if (!targetModel.IsGroup)
                {
                    return;
                }

                var numAxes = targetModel.NumAxes;
                var numAxesProperty = propertyList.FirstOrDefault(x => x.Name == "NumAxes");

                if (numAxesProperty!=null)
                {
                    // FromHandler is raised only around the SetValue, so just the count written
                    // here is marked as coming from a handler.
                    numAxesProperty.FromHandler = true;
                    numAxesProperty.SetValue(((ScriptTargetModel)changedProperty.GetValue()).NumAxes);
                    numAxesProperty.FromHandler = false;
                }

                foreach (var item in propertyList)
                {
                    var arrPropItem = item as IArrayPropItem;

                    if (arrPropItem != null)
                    {
                        // For example, a group with 3 axes makes each array property show 3
                        // elements.
                        arrPropItem.ArrayLengthToVisible = numAxes;
                        refresh = true;
                    }
                }
            }
        }
    }
}
