/*
 * Handles a change of the axis name entry. If the old and new selections differ in display name or
 * in NumAxes, it resets an "IsFromLoadScriptProperty" flag to false. Every call then hands off to
 * AxisNamePropertyChangedHandler, whose refresh result becomes this handler's.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class SetKinAxisNamePropertyChangedHandler : IPropItemChangedHandler
    {
        #region IPropItemChangedHandler Members

        public void Execute(IPropItem changedProperty, System.Collections.ObjectModel.Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            AxisPropItem axisPropItem = new AxisPropItem();
            if (changedProperty is AxisPropItem)
            {
                axisPropItem = changedProperty as AxisPropItem;
            }

            if (axisPropItem != null && axisPropItem.OldValue != null)
            {
                // A change counts when the display name differs, or when the same name now points
                // to a target with a different axis count; both values are read as
                // ScriptTargetModel.
                if (axisPropItem.OldValue.DisplayName != axisPropItem.Value.DisplayName || (axisPropItem.OldValue.Value as ScriptTargetModel).NumAxes != (axisPropItem.Value.Value as ScriptTargetModel).NumAxes)
                {
                    IPropItem IsFromLoadScriptProperty = propertyList.FirstOrDefault(x => x.Name == "IsFromLoadScriptProperty");
                    if (IsFromLoadScriptProperty != null && (bool)IsFromLoadScriptProperty.GetValue())
                    {
                        // FromHandler is raised only around this SetValue so the reset is marked
                        // as coming from a handler, then it is lowered again.
                        IsFromLoadScriptProperty.FromHandler = true;
                        IsFromLoadScriptProperty.SetValue(false);
                        IsFromLoadScriptProperty.FromHandler = false;
                    }
                }
            }

            AxisNamePropertyChangedHandler axisNamePropertyChanged = new AxisNamePropertyChangedHandler();
            // Runs after the flag reset, and its refresh output is the one returned to the caller.
            axisNamePropertyChanged.Execute(changedProperty, propertyList, out refresh);
        }
        #endregion
    }
}
