/*
 * Shows or hides the numbered parameter groups 1 to 5 according to an integer count. Groups up to
 * the count are visible and higher ones are hidden, so a count of 3 shows the categories ending in
 * 1, 2 and 3.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ParametersNumberPropertyHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            var property = changedProperty as PropItem<int>;
            var axesNumParam = property.Value;
            for (int i = 1; i < 6; i++)
            {
                var visibility = axesNumParam >= i;

                // The query is lazy, so it runs again for the foreach and for each FirstOrDefault
                // below.
                var categoryProps = propertyList.Where(x => x.Category.EndsWith(i.ToString()));
                foreach (var prop in categoryProps)
                {
                    if (prop is ParameterPropItem)
                    {
                        var param = prop as ParameterPropItem;
                        param.FromHandler = true;
                        param.NeverVisible = !visibility;
                        param.FromHandler = false;
                    }
                }

                //refresh axisNameparam
                var axisNameProp = categoryProps.FirstOrDefault(x => x.Name.Contains("AxisNamesParameter"));
                if (axisNameProp != null && axisNameProp.PropItemChangedHandler != null)
                {
                    axisNameProp.IsPropertyVisible = visibility;
                    // The nested handler writes refresh, but the assignment after the loop sets it
                    // to true anyway.
                    axisNameProp.PropItemChangedHandler.Execute(axisNameProp, propertyList, out refresh);
                }

                var param2 = categoryProps.FirstOrDefault(x => x.Name.Contains("Value"));
                if (param2 != null)
                {
                    param2.FromHandler = true;
                    // The value property has its own visibility flag toggled, while
                    // ParameterPropItem entries get NeverVisible instead.
                    param2.IsPropertyVisible = visibility;
                    param2.FromHandler = false;
                }
            }

            refresh = true;
        }
    }
}
