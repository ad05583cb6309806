/*
 * Hides the listed properties in the changed property's category when its value equals
 * ValueToHide, and shows them for any other value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeVisibilityBySelectedValueHandler: IPropItemChangedHandler
    {
        public object ValueToHide { get; set; }

        public List<string> PropertiesToHide { get; set; }

        #region Implementation of IPropItemChangedHandler

        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            // While the trigger itself is hidden, its dependents keep their visibility and no
            // refresh is requested.
            if (!changedProperty.IsPropertyVisible)
            {
                refresh = false;
                return;
            }
            // Equals is called on the current boxed value, so an int 1 does not match a
            // ValueToHide of long 1.
            var visible = !(changedProperty.GetValue().Equals(ValueToHide));
            foreach (var item in PropertiesToHide)
            {
                // Prefix match: each entry affects only the first property in the same category
                // whose name starts with it, e.g. "Speed" matches "SpeedLimit".
                var propertyToHide =
                    propertyList.FirstOrDefault(
                        prop =>
                        prop.Name.StartsWith(item) && prop.Category == changedProperty.Category);
                if (propertyToHide != null)
                    propertyToHide.IsPropertyVisible = visible;
            }
            refresh = true;
        }

        #endregion
    }
}
