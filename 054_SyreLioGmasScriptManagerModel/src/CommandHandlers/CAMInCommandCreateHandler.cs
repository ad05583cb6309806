/*
 * Picks the initial master reference for a new CAM-in command from the MasterReference property's
 * prepared list of choices. It takes the first entry unless that entry wraps the very object
 * selected as the command's own axis, in which case it takes the second.
 */
using System.Collections.ObjectModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;

namespace SyreLio.GmasScriptManager.Model.CommandHandlers
{
    public class CAMInCommandCreateHandler : IScriptCommandHandler
    {
        #region IScriptCommandHandler Members
        /// <summary>
        /// Reads AxisName first so its selected target can be compared against the candidates
        /// before MasterReference is set.
        /// </summary>
        public void Execute(Collection<IPropItem> propertyList, ITargetModel gmasTarget)
        {
            // Master reference can not be the same as command's axis name
            ScriptTargetModel axisName = PropertyGridUtils.GetPropertyValue<ScriptTargetModel>(propertyList, "AxisName");
            IPropItem property = PropertyGridUtils.GetProperty(propertyList, "MasterReference");

            // ensure that list was already initialized with the required items
            ObservableCollection<ListItemModel> list = property.ValuesList;
            // A null or empty list leaves MasterReference untouched.
            if (list != null && list.Count > 0)
            {
                ListItemModel preferedValue = list[0];
                ScriptTargetModel scriptTarget = preferedValue.Value as ScriptTargetModel;
                // Comparison is by reference: with list [X, Y] and AxisName X the result is Y, but
                // with list [X] alone X is kept because there is no alternative.
                if (ReferenceEquals(scriptTarget, axisName) && list.Count > 1)
                {
                    preferedValue = list[1];
                }

                // Sets the ListItemModel entry itself, not the target it wraps.
                property.SetValue(preferedValue);
            }
        }
        #endregion
    }
}
