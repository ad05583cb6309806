/*
 * Updates the transition-parameter entries of the property grid when the transition mode changes.
 * Nothing happens, and no refresh is asked for, unless the changed entry is visible. With
 * MC_TM_NONE_MODE all five parameter entries are hidden. Otherwise most modes show the single
 * "TransitionParameter", while the two PLN6/PLN8 deviation modes show the four entries
 * "TransitionParameter1" to "TransitionParameter4". Their display names come from resource keys
 * built from a prefix plus the enum member name.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using DraleLix.GMAS.MMCLibDotNET;
using System.Collections.ObjectModel;
using System.Text;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    /// <summary>
    /// TransitionModeChangedHandler
    /// </summary>
    public class TransitionModeChangedHandler : IPropItemChangedHandler
    {
        #region Methods

        /// <summary>
        /// Method Executed when TransitionMode Property Changed.
        /// </summary>
        /// <param name="changedProperty">The changed property.</param>
        /// <param name="propertyList">The property list.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            if (changedProperty.IsPropertyVisible)//Refresh the property only if the property is visible.
            {
                refresh = true;
                // The value is unboxed straight to the enum, so the entry must hold an
                // NC_TRANSITION_MODE_ENUM.
                NC_TRANSITION_MODE_ENUM transitionModeEnum = (NC_TRANSITION_MODE_ENUM)changedProperty.GetValue();
                if (transitionModeEnum == NC_TRANSITION_MODE_ENUM.MC_TM_NONE_MODE) // ==> Trans Param Is Disable
                {
                    // GetProperty results are used without a check, so all five parameter names
                    // are expected to be in the list.
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter").IsPropertyVisible = false;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter1").IsPropertyVisible = false;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter2").IsPropertyVisible = false;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter3").IsPropertyVisible = false;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter4").IsPropertyVisible = false;
                }
                else
                {
                    // Only these two modes take four parameters; every other mode uses the single
                    // entry.
                    bool isPln6Or8 = transitionModeEnum == NC_TRANSITION_MODE_ENUM.MC_TM_DIST1_DIST2_DEVIATION_PLN6 || transitionModeEnum == NC_TRANSITION_MODE_ENUM.MC_TM_DIST1_DIST2_DEVIATION_PLN8;
                    if (!isPln6Or8)
                    {
                        // The label key is "Param_" plus the member name, so a mode named X reads
                        // "Param_X"; a missing resource leaves the display name null.
                        PropertyGridUtils.GetProperty(propertyList, "TransitionParameter").DisplayName = Properties.Resources.ResourceManager.GetString("Param_" + transitionModeEnum.ToString());
                    }
                    else
                    {
                        // Each of the four labels has its own prefix, so
                        // MC_TM_DIST1_DIST2_DEVIATION_PLN6 reads
                        // "Param1_MC_TM_DIST1_DIST2_DEVIATION_PLN6" through
                        // "Param4_MC_TM_DIST1_DIST2_DEVIATION_PLN6".
                        PropertyGridUtils.GetProperty(propertyList, "TransitionParameter1").DisplayName = Properties.Resources.ResourceManager.GetString("Param1_" + transitionModeEnum.ToString());
                        PropertyGridUtils.GetProperty(propertyList, "TransitionParameter2").DisplayName = Properties.Resources.ResourceManager.GetString("Param2_" + transitionModeEnum.ToString());
                        PropertyGridUtils.GetProperty(propertyList, "TransitionParameter3").DisplayName = Properties.Resources.ResourceManager.GetString("Param3_" + transitionModeEnum.ToString());
                        PropertyGridUtils.GetProperty(propertyList, "TransitionParameter4").DisplayName = Properties.Resources.ResourceManager.GetString("Param4_" + transitionModeEnum.ToString());
                    }
                    // Visibility is set after the labels and is exclusive: the single entry is
                    // shown exactly when the four are hidden, and the other way round.
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter").IsPropertyVisible = !isPln6Or8;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter1").IsPropertyVisible = isPln6Or8;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter2").IsPropertyVisible = isPln6Or8;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter3").IsPropertyVisible = isPln6Or8;
                    PropertyGridUtils.GetProperty(propertyList, "TransitionParameter4").IsPropertyVisible = isPln6Or8;
                }
            }
        }
        #endregion
    }
}
