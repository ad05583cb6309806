/*
 * When an axis property changes, updates the visibility of the properties tied to it:
 * ParameterPropItems whose AxisPropertyName equals the changed property's name, and every
 * AxisDependentPropItem<T>. Each item is shown or hidden by whether it is meant for a group and
 * whether the selected target is a group, and items flagged NeverVisible are always hidden. An
 * item that becomes hidden takes its ValueWhenHidden, and a parameter item that becomes visible
 * copies the parameter number from its counterpart of the other group kind. Affected items' own
 * change handlers then run so their dependents follow. Finally, for a non-null axis,
 * ScriptCommandFactory.SetUU_SupportedProperties updates the list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class AxisDepenentPropertyChangedHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            // Set only for the "a#" selection; it keeps the last argument passed to
            // SetUU_SupportedProperties false.
            bool isForAllAxes = false;
            refresh = false;
            if (changedProperty is AxisPropItem)
            {
                // The cast value can be null, and the loop below then hides every dependent item
                // unless "a#" was chosen.
                var axis = (ScriptTargetModel)changedProperty.GetValue();
                if (((AxisPropItem)changedProperty).Value != null && ((AxisPropItem)changedProperty).Value.DisplayName == "a#")
                {
                    // The "a#" entry is replaced by a new ScriptTargetModel with Counts for both
                    // position and velocity units, so the rest of the method has a concrete target
                    // to work with.
                    axis = new ScriptTargetModel() { Name = "a#", PositionDisplayUnits = PositionDisplayUnits.Counts, VelocityDisplayUnits = VelocityDisplayUnits.Counts };
                    isForAllAxes = true;
                }
                // AxisDependentPropItem<T> is matched through its generic type definition so that
                // any T qualifies, and such items match whichever axis property changed.
                var axisDependentPropItems = from x in propertyList
                                             where (x is ParameterPropItem && (x as ParameterPropItem).AxisPropertyName == changedProperty.Name) || x.GetType().IsGenericType && x.GetType().GetGenericTypeDefinition() == typeof(AxisDependentPropItem<>)
                                             select x;
                foreach (var item in axisDependentPropItems)
                {
                    // A null target with a non-"a#" entry hides every dependent item; refresh is
                    // raised only if one of them was visible.
                    if (axis == null && ((AxisPropItem)changedProperty).Value != null && ((AxisPropItem)changedProperty).Value.DisplayName != "a#")
                    {
                        if (item.IsPropertyVisible)
                        {
                            refresh = true;
                            item.IsPropertyVisible = false;
                        }
                        continue;
                    }
                    var type = item.GetType();
                    // NeverVisible, IsForGroup and ValueWhenHidden are read by reflection, so
                    // every matched item type must expose them or GetProperty returns null and the
                    // following call throws.
                    var neverVisible = (bool)type.GetProperty("NeverVisible").GetValue(item, null);
                    if (neverVisible)
                    {
                        if (item.IsPropertyVisible)
                        {
                            refresh = true;
                            item.IsPropertyVisible = false;
                            // The hidden item's own handler runs so that properties depending on
                            // it react; the nested refresh result is discarded.
                            if (item.PropItemChangedHandler != null)
                            {
                                bool refreshChanged;
                                item.PropItemChangedHandler.Execute(item, propertyList, out refreshChanged);
                            }
                        }
                        continue;
                    }
                    var isForGroup = (bool)type.GetProperty("IsForGroup").GetValue(item, null);
                    var oldVisible = item.IsPropertyVisible;
                    // For "a#", the newly built target is marked as not a group, so only items
                    // that are not for groups are shown.
                    if (changedProperty is AxisPropItem && ((AxisPropItem)changedProperty).Value != null &&
                        ((AxisPropItem)changedProperty).Value.DisplayName == "a#")
                        axis.IsGroup = false;
                    if (axis != null)
                    {
                        // Example: a group target (IsGroup true) shows items with IsForGroup true
                        // and hides the others, and a single-axis target does the reverse; with no
                        // target only non-group items show.
                        item.IsPropertyVisible = isForGroup == axis.IsGroup;
                    }
                    else
                    {
                        item.IsPropertyVisible = !isForGroup;
                    }

                    if (oldVisible != item.IsPropertyVisible)
                    {
                        refresh = true;
                        if (oldVisible)
                        {
                            // On a visible-to-hidden change the item is reset to ValueWhenHidden
                            // when one is set and is not the same object as the current value,
                            // then its handler runs.
                            var valueWhenHidden = type.GetProperty("ValueWhenHidden").GetValue(item, null);
                            if (valueWhenHidden != null && item.GetValue() != valueWhenHidden)
                            {
                                item.SetValue(valueWhenHidden);

                                if (item.PropItemChangedHandler != null)
                                {
                                    bool refreshChanged;
                                    item.PropItemChangedHandler.Execute(item, propertyList, out refreshChanged);
                                }
                            }
                        }
                        else if (item is ParameterPropItem && !oldVisible)
                        {
                            
                            // On a hidden-to-visible change the sibling with the same
                            // AxisPropertyName and the opposite IsForGroup is looked up, so the
                            // chosen parameter carries over between the group and single-axis
                            // variants.
                            var paramProperty = item as ParameterPropItem;
                            var otherParameterProperty =
                                propertyList.FirstOrDefault(
                                    x =>
                                    x is ParameterPropItem &&
                                    (x as ParameterPropItem).AxisPropertyName == paramProperty.AxisPropertyName &&
                                    (x as ParameterPropItem).IsForGroup == !isForGroup);
                            if (otherParameterProperty != null)
                            {
                                var otherParameter = (otherParameterProperty as ParameterPropItem).GetValue();
                                if (otherParameter != null)
                                {
                                    var parameterNumber = ((ScriptParameterModel)otherParameter).ParameterNumber;
                                    // The number is copied only when this item has no value or a
                                    // different number and its ValuesList has an entry with that
                                    // number. Example: if the sibling holds 12 and the list
                                    // contains 12, that entry is selected.
                                    if(paramProperty.GetValue() == null || ((ScriptParameterModel)paramProperty.GetValue()).ParameterNumber != parameterNumber)
                                        if (paramProperty.ValuesList.Count(x => ((ScriptParameterModel)x.Value).ParameterNumber == parameterNumber) > 0)
                                        {
                                            // FromHandler is true only while SetValue runs and is
                                            // cleared right after.
                                            paramProperty.FromHandler = true;
                                            paramProperty.SetValue(paramProperty.ValuesList.First(x => ((ScriptParameterModel)x.Value).ParameterNumber == parameterNumber));
                                            paramProperty.FromHandler = false;
                                       }
                                }
                            }
                            // Runs whether or not a value was copied, so the newly visible item's
                            // dependents update too.
                            if (paramProperty.PropItemChangedHandler != null)
                            {
                                bool refreshChanged;
                                paramProperty.PropItemChangedHandler.Execute(paramProperty, propertyList, out refreshChanged);
                            }
   
                         }
                    }
                }
                if (axis != null)
                {
                    // The last argument is true only when the axis change itself came from a
                    // handler or from SetModel and "a#" was not chosen.
                    ScriptCommandFactory.SetUU_SupportedProperties(axis, propertyList, !isForAllAxes && (changedProperty.FromHandler || changedProperty.FromSetModel));
                }
            }
        }
    }
}
