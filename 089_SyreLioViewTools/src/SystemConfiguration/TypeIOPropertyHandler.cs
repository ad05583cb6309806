/*
 * Switches between the TypeIO and Type properties when TypeIO changes: an empty TypeIO hides
 * itself and shows Type, any other value shows TypeIO and hides Type, and a grid refresh is then
 * requested.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.View.Tools.SystemConfiguration
{
    internal class TypeIOPropertyHandler : BaseItemPropHandler, IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            // The value must be a non-null string, since Equals is called on it directly.
            string typeStr = (string)changedProperty.GetValue();
            IPropItem typeProp = propertyList.FirstOrDefault(x => x.Name == "Type");

            if (typeStr.Equals(string.Empty))
            {
                SetVisable(typeProp);
                SetNonVisable(changedProperty);
            }
            else
            {
                SetNonVisable(typeProp);
                SetVisable(changedProperty);
            }
            refresh = true;
        }
    }
}
