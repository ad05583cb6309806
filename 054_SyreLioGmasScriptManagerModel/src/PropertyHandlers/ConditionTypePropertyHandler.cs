/*
 * Reconfigures a condition editor when its condition-type list changes. The selected item's value,
 * cast to int, picks which group of properties is shown: 1 enables the PLC state properties, 2 the
 * operation mode, and 3 the parameter comparison properties. Each property is found by name,
 * skipped if absent, and changed inside a FromHandler bracket. The three condition axis-name
 * properties are hidden and AxisName is shown, then AxisName's own handler is run. A refresh is
 * always requested.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ConditionTypePropertyHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            // The changed property must be a PropItem<ListItemModel> with a non-null value whose
            // Value converts to int.
            int conditionTypeListValue =
                (int)
                    (changedProperty as PropItem<ListItemModel>).Value.Value;

            var propertyOpMode = propertyList.FirstOrDefault(x => x.Name == "CheckedOpMode");
            // Example: a value of 3 hides CheckedOpMode, sets NeverVisible on both PLC state
            // properties, and shows ParameterNumber, ConditionParameterValue, ParameterArrIndex
            // and Operation.
            bool isOpModeVisible = conditionTypeListValue == 2;

            if (propertyOpMode != null)
            {
                propertyOpMode.FromHandler = true;
                propertyOpMode.IsPropertyVisible = isOpModeVisible;
                propertyOpMode.FromHandler = false;
            }

            var propertyPLCSateMult = propertyList.FirstOrDefault(x => x.Name == "CheckedPLCStateMultiple");
            bool isMultiplePLCStateVisible = conditionTypeListValue == 1;

            if (propertyPLCSateMult != null)
            {
                // These axis-dependent properties are hidden through NeverVisible rather than
                // IsPropertyVisible, and the cast expects AxisDependentPropItem<MC_STATE_GROUP>.
                propertyPLCSateMult.FromHandler = true;
                (propertyPLCSateMult as AxisDependentPropItem<MC_STATE_GROUP>).NeverVisible = !isMultiplePLCStateVisible;
                propertyPLCSateMult.FromHandler = false;
            }
            var propertyPLCStateSing = propertyList.FirstOrDefault(x => x.Name == "CheckedPLCStateSingle");
            if (propertyPLCStateSing != null)
            {
                propertyPLCStateSing.FromHandler = true;
                (propertyPLCStateSing as AxisDependentPropItem<MC_STATE_SINGLE>).NeverVisible = !isMultiplePLCStateVisible;
                propertyPLCStateSing.FromHandler = false;
            }
            
            bool isParameterVisible = conditionTypeListValue == 3;

            var propertyParameterNum = propertyList.FirstOrDefault(x => x.Name == "ParameterNumber");

            if (propertyParameterNum != null)
            {
                propertyParameterNum.FromHandler = true;
                (propertyParameterNum as AxisDependentPropItem<ListItemModel>).NeverVisible = !isParameterVisible;
                propertyParameterNum.FromHandler = false;
            }

            var propertyParameterVal = propertyList.FirstOrDefault(x => x.Name == "ConditionParameterValue");

            if (propertyParameterVal != null)
            {
                propertyParameterVal.FromHandler = true;
                propertyParameterVal.IsPropertyVisible = isParameterVisible;
                propertyParameterVal.FromHandler = false;
            }

            var propertyParameter = propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex");

            if (propertyParameter != null)
            {
                propertyParameter.FromHandler = true;
                propertyParameter.IsPropertyVisible = isParameterVisible;
                propertyParameter.FromHandler = false;
            }

            var propertyOperation = propertyList.FirstOrDefault(x => x.Name == "Operation");

            if (propertyOperation != null)
            {
                propertyOperation.FromHandler = true;
                propertyOperation.IsPropertyVisible = isParameterVisible;
                propertyOperation.FromHandler = false;
            }

            // The three condition axis-name properties are hidden for every condition type, before
            // AxisName is shown and its handler is run.
            var propertyAllAxisNames = propertyList.FirstOrDefault(x => x.Name == "ConditionAllAxisNames");

            if (propertyAllAxisNames != null)
            {
                propertyAllAxisNames.FromHandler = true;
                propertyAllAxisNames.IsPropertyVisible = false;
                propertyAllAxisNames.FromHandler = false;
            }

            var propertySingleAxisNames = propertyList.FirstOrDefault(x => x.Name == "ConditionSingleAxisNames");

            if (propertySingleAxisNames != null)
            {
                propertySingleAxisNames.FromHandler = true;
                propertySingleAxisNames.IsPropertyVisible = false;
                propertySingleAxisNames.FromHandler = false;
            }


            var propertyGroupAxisName = propertyList.FirstOrDefault(x => x.Name == "ConditionGroupAxisName");

            if (propertyGroupAxisName != null)
            {
                propertyGroupAxisName.FromHandler = true;
                propertyGroupAxisName.IsPropertyVisible = false;
                propertyGroupAxisName.FromHandler = false;
            }

            var propertyConditionAxis = propertyList.FirstOrDefault(x => x.Name == "AxisName");

            if (propertyConditionAxis != null)
            {
                propertyConditionAxis.FromHandler = true;
                propertyConditionAxis.IsPropertyVisible = true;

                // AxisName's handler runs while AxisName is still flagged FromHandler, and its
                // refresh result is ignored because this handler always requests one.
                if (propertyConditionAxis.PropItemChangedHandler != null)
                {
                    bool axisRefresh;
                    propertyConditionAxis.PropItemChangedHandler.Execute(
                        propertyConditionAxis,
                        propertyList,
                        out axisRefresh);
                }

                propertyConditionAxis.FromHandler = false;
            }

            refresh = true;
            // The changed property's own FromHandler flag is cleared on the way out, whatever it
            // was on entry.
            changedProperty.FromHandler = false;
        }
    }
}
