/*
 * Adjusts the grid to the selected coordinate system. ACS and MCS hide ShowAllAxesInGroup, forcing
 * it to false, and turn off index descriptions on every array property. PCS and TCS show that
 * option and turn index descriptions on. Any other enum value changes nothing, but a refresh is
 * still requested.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class CoordSystemPropertyChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            var value = (MC_COORD_SYSTEM_ENUM)changedProperty.GetValue();

            // The as-cast yields null when the property is missing or is not a PropItem<bool>; in
            // that case only the array properties are updated.
            var property = propertyList.FirstOrDefault(x => x.Name == "ShowAllAxesInGroup") as PropItem<bool>;

            switch (value)
            {
                case MC_COORD_SYSTEM_ENUM.mcCOORD_SYSTEM_ACS:
                case MC_COORD_SYSTEM_ENUM.mcCOORD_SYSTEM_MCS:
                    if (property != null)
                    {
                        // Clearing the value before hiding it means the option cannot stay true
                        // while it is hidden under ACS or MCS.
                        property.Value = false;
                        property.IsPropertyVisible = false;
                    }
                    foreach (var item in propertyList)
                    {
                        if (item is IArrayPropItem)
                            (item as IArrayPropItem).IsShowIndexesDesc = false;
                    }
                    break;
                case MC_COORD_SYSTEM_ENUM.mcCOORD_SYSTEM_PCS:
                case MC_COORD_SYSTEM_ENUM.mcCOORD_SYSTEM_TCS:
                    // Under PCS and TCS the option is shown again with whatever value it holds,
                    // because nothing resets it here.
                    if (property != null)
                        property.IsPropertyVisible = true;

                    foreach (var item in propertyList)
                    {
                        if (item is IArrayPropItem)
                            (item as IArrayPropItem).IsShowIndexesDesc = true;
                    }
                    break;
            }
            refresh = true;
        }
    }
}
