/*
 * Sets the visibility of a named property-grid item. It returns true only when an item with that
 * name exists and its visibility actually changed, which callers use to decide on a refresh. A
 * missing name returns false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public static class HandlersHelper
    {
        public static bool ChangePropertyVisibility(Collection<IPropItem> propertyList, string propertyName, bool isVisible)
        {
            var propItem = propertyList.FirstOrDefault(x => x.Name == propertyName);
            if (propItem != null && propItem.IsPropertyVisible != isVisible)
            {
                propItem.IsPropertyVisible = isVisible;

                return true;
            }

            return false;
        }
    }
}
