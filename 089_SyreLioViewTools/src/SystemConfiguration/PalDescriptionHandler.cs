/*
 * Shows the Pal description property only when its value is set: a null value or the
 * NotationConventions.Unknown marker hides it, and the grid is asked to refresh either way.
 */
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.View.Tools.SystemConfiguration
{
    internal class PalDescriptionHandler : BaseItemPropHandler, IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            string prop1Str = (string)changedProperty.GetValue();
            if (prop1Str == null || prop1Str == NotationConventions.Unknown)
            {
                SetNonVisable(changedProperty);
            }
            else
            {
                SetVisable(changedProperty);
            }
            refresh = true;
        }
    }
}
