/*
 * Rebuilds the choices of the SwSensorResolution grid row from a serial absolute sensor's hardware
 * resolution, then reselects the entry that matches the model's software resolution. It reacts to
 * changes of hardware resolution, sensor type or control functions, and to a full update given by
 * an empty name. The refresh flag always stays false.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
#region SwSensorResolutionValuesHandler
    public class SwSensorResolutionValuesHandler : IModelPropertyChangedHandler
    {
        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != "HwSensorResolution" && propertyName != "SensorType" && propertyName != "ControlFunctions")
            {
                return;
            }

            SerialAbsolute.SerialAbsoluteSensorModel sensor = model as SerialAbsolute.SerialAbsoluteSensorModel;
            PropItem<ListItemModel> pi = propertyList.FirstOrDefault(x => x.Name == "SwSensorResolution") as PropItem<ListItemModel>;
            if (sensor != null && pi != null)
            {
                // The range reaches at most 12 below the hardware resolution and never goes under
                // 8. Its top is capped at 30 for a non-linear commutation sensor and at 32
                // otherwise. For example, a hardware value of 40 on such a sensor gives 28 to 30,
                // and a value below 8 gives no entries at all.
                int minValue = Math.Max(8, sensor.HwSensorResolution - 12);
                int maxValue = Math.Min(sensor.HwSensorResolution, sensor.IsCommutationSensor() && !sensor.IsLinear ? 30 : 32);

                BetterObservableCollection<ListItemModel> values = new BetterObservableCollection<ListItemModel>();

                for (int i = minValue; i <= maxValue; i++)
                {
                    // Existing items with the same value are reused, and only missing values get
                    // new items.
                    ListItemModel temp = pi.ValuesList.FirstOrDefault(x => (int)x.Value == i);
                    if (temp != null)
                    {
                        values.Add(temp);
                    }
                    else
                    {
                        values.Add(new ListItemModel() { Value = i, DisplayName = i.ToString() });
                    }
                }

                pi.ValuesList = values;

                // If the software resolution is outside the new range, FirstOrDefault leaves the
                // row's value null.
                if (pi.Value == null || (int)pi.Value.Value != sensor.SwSensorResolution)
                {
                    pi.Value = pi.ValuesList.FirstOrDefault(x => (int)x.Value == sensor.SwSensorResolution);
                }
            }
        }

        #endregion
    }
#endregion
}
