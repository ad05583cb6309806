/*
 * Adjusts which axis-name properties are shown when a condition parameter changes, then passes the
 * change to ChangeParameterPropertyHandler for the array-index property. For a
 * KinematicTransformationRegion condition with an IsForAll parameter, AxisName is hidden and
 * ConditionAllAxisNames, ConditionSingleAxisNames or ConditionGroupAxisName is shown according to
 * the parameter's axis, vector and global flags. For any other condition type AxisName is shown
 * again. refresh always ends true.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeConditionParameterPropertyHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            var conditionTypeProp = propertyList.FirstOrDefault(x => x.Name == "ConditionType");
            // Without a ConditionType property the type stays 0 and is compared like any other
            // value.
            var conditionTypeValue = 0;
            if (conditionTypeProp != null)
                conditionTypeValue =
                    (int)((conditionTypeProp as PropItem<ListItemModel>).Value.Value);
            if (conditionTypeValue == (int)ConditionTypes.KinematicTransformationRegion)
            {
                var paramProperty = changedProperty as ParameterPropItem;
                if (paramProperty.IsForAll)
                {
                    var axisNames = propertyList.FirstOrDefault(x => x.Name == "AxisName");
                    if (axisNames != null)
                        axisNames.IsPropertyVisible = false;
                    // With no parameter selected, AxisName is still hidden and the three condition
                    // axis properties keep their current visibility.
                    if (paramProperty.GetValue() != null)
                    {
                        var param = paramProperty.Value.Value as ScriptParameterModel;
                        var propVectorMultipleAxis =
                            propertyList.FirstOrDefault(x => x.Name == "ConditionAllAxisNames");
                        if (propVectorMultipleAxis != null)
                        {
                            propVectorMultipleAxis.FromHandler = true;
                            // Axis vector non-global shows ConditionAllAxisNames, axis scalar
                            // non-global shows ConditionSingleAxisNames, and vector non-axis shows
                            // ConditionGroupAxisName. A global axis parameter, or one that is
                            // neither axis nor vector, shows none of the three.
                            propVectorMultipleAxis.IsPropertyVisible = param.IsAxisParameter && param.IsVectorParameter && !param.IsGlobalParameter;
                            propVectorMultipleAxis.FromHandler = false;
                        }
                        var propVectorSingleAxis =
                            propertyList.FirstOrDefault(x => x.Name == "ConditionSingleAxisNames");
                        if (propVectorSingleAxis != null)
                        {
                            propVectorSingleAxis.FromHandler = true;
                            propVectorSingleAxis.IsPropertyVisible = param.IsAxisParameter && !param.IsVectorParameter && !param.IsGlobalParameter;
                            propVectorSingleAxis.FromHandler = false;
                        }
                        var axisGroup =
                            propertyList.FirstOrDefault(
                                x => x.Name == "ConditionGroupAxisName");
                        if (axisGroup != null)
                        {
                            axisGroup.FromHandler = true;
                            axisGroup.IsPropertyVisible = param.IsVectorParameter && !param.IsAxisParameter;
                            axisGroup.FromHandler = false;
                        }
                    }
                }
            }
            else
            {
                var axisNames = propertyList.FirstOrDefault(x => x.Name == "AxisName");
                if (axisNames != null)
                {
                    axisNames.FromHandler = true;
                    axisNames.IsPropertyVisible = true;
                    axisNames.FromHandler = false;
                }
            }
            // Runs for every condition type to show or hide the matching index property. Its
            // refresh result is then overwritten, so the grid always refreshes.
            ChangeParameterPropertyHandler changeParameterProperty = new ChangeParameterPropertyHandler();
            changeParameterProperty.Execute(changedProperty, propertyList, out refresh);
            refresh = true;
        }
    }
}
