/*
 * Handles a change to the Angle property by copying its value into the first element of the
 * EndPoint array, but only while Angle is visible.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class AnglePropertyChangedHandler : IPropItemChangedHandler
    {
        /// <summary>
        /// Looks up both properties by name and writes into the array returned by EndPoint's
        /// GetValue, so element 0 changes only if that array is the one EndPoint holds. A hidden
        /// Angle leaves EndPoint untouched, and refresh is always reported as false.
        /// </summary>
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            var endPoint = ((double[])propertyList.FirstOrDefault(x => x.Name == "EndPoint").GetValue());

            var targetProp = propertyList.FirstOrDefault(x => x.Name == "Angle");
            if (targetProp.IsPropertyVisible)
            {
                endPoint[0] = (double)targetProp.GetValue();
            }

            refresh = false;
        }
    }
}
