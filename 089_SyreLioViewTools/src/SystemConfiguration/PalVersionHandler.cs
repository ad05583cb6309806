/*
 * Shows the Pal version property only when the version has a known value and the PalDescription
 * property does not; in every other case the version is hidden, and a refresh is requested on both
 * paths.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.View.Tools.SystemConfiguration
{
    internal class PalVersionHandler : BaseItemPropHandler, IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            // Starting from Unknown means a list without a PalDescription entry counts as having
            // no description.
            string prop2Str = NotationConventions.Unknown;
            string prop1Str = (string)changedProperty.GetValue();

            IPropItem item = propertyList.FirstOrDefault(x => x.Name == "PalDescription");
            if (item != null)
            {
                prop2Str = (string)item.GetValue();
            }

            if (prop2Str == null || prop2Str == NotationConventions.Unknown)
            {
                if (prop1Str != null && prop1Str != NotationConventions.Unknown)
                {
                    SetVisable(changedProperty);
                    refresh = true;
                    return;
                }
            }
            // Reached when the description is known or the version is null or Unknown, e.g.
            // description "A" with version "2" hides the version.
            SetNonVisable(changedProperty);
            refresh = true;
        }
    }
}
