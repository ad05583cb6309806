/*
 * Adds or removes one extra clock-frequency choice at the front of the SSI port A sensor's
 * drop-down. The item is offered when TS is at least 100 and either no drive is connected or the
 * drive version reaches the PWM duty-cycle firmware threshold. In every other case it is removed.
 * Refresh is never set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using Resources = SyreLio.Core.Resources;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class SSIClockFrequencyValuesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Item set from outside and inserted and removed only by reference, so repeated runs keep
        /// at most one copy in the list.
        /// </summary>
        public ListItemModel ClockFrequency312;

        /// <summary>
        /// Handler for properties changes.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="propertyList"></param>
        /// <param name="propertyName"></param>
        /// <param name="refresh"></param>
        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != Resources.Strings.Prop_DB_TS && propertyName != Resources.Strings.Prop_DB_DriveVersion)
            {
                return;
            }

            SerialAbsoluteSSIPortASensorModel sensor = model as SerialAbsoluteSSIPortASensorModel;
            var propItemClockFrequency = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_ClockFrequency) as PropItem<ListItemModel>;
            if (sensor != null && propItemClockFrequency != null)
            {
                bool found = false;
                // Below 100, found stays false and the item is removed.
                if (sensor.TS >= 100)
                {
                    // PageModel and SelectedDrive are null-checked before reading Connected;
                    // ToolModel is assumed non-null.
                    bool isConnected = sensor.PageModel != null && sensor.PageModel.ToolModel.SelectedDrive != null && sensor.PageModel.ToolModel.SelectedDrive.Connected;

                    // With no drive connected the version is not compared, so the choice stays
                    // available offline.
                    bool condition = !isConnected || sensor.DriveVersion >= NotationConventions.PWMDutyCycleFirmwareVersion;
                    
                    if (condition)
                    {
                        // The Contains check stops repeated runs from inserting duplicates; index
                        // 0 puts the choice first.
                        if (!propItemClockFrequency.ValuesList.Contains(ClockFrequency312))
                        {
                            propItemClockFrequency.ValuesList.Insert(0, ClockFrequency312);
                        }

                        found = true;
                    }
                }

                // Remove does nothing when the item is absent, so this branch can run on every
                // pass.
                if (!found)
                {
                    propItemClockFrequency.ValuesList.Remove(ClockFrequency312);
                }
            }
        }
    }
}
