/*
 * When KinematicUnit changes, puts the unit's short name from resources into the SecondDescription
 * of each property listed in UnitTypePropertyNames.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeKinematicUnitHandler : IPropItemChangedHandler
    {
        /// <summary>
        /// Must be set before a KinematicUnit change reaches Execute, since Contains is called on
        /// it.
        /// </summary>
        public List<string> UnitTypePropertyNames { get; set; }
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            if (changedProperty.Name == "KinematicUnit")
            {
                // The resource key is the value's string form plus "_ShortName"; GetString returns
                // null for a missing key, and that null is then assigned.
                var type = Resources.ResourceManager.GetString(changedProperty.GetValue() + "_ShortName");
                foreach (var item in propertyList.Where(prop => UnitTypePropertyNames.Contains(prop.Name)))
                {
                    item.SecondDescription = type;
                }
            }
        }
    }
}
