/*
 * Sizes the high-bits-mask drop-down for serial absolute sensors so it offers mask values 0 up to
 * a computed maximum, capped at 8. For the serial absolute model, the maximum is hardware minus
 * software resolution, or the multiturn resolution when the sensor is not linear. For the
 * Hiperface model, it starts at 8 and is reduced by multiturn resolution only when not linear.
 * UpdateValuesList then appends or trims items drawn from HighBitsMaskValues, and the selection is
 * re-pointed at the item matching the sensor's HighBitsMask.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Analog;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using Resources = SyreLio.Core.Resources;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class HighBitsMaskValuesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Pool of all mask items, set from outside. UpdateValuesList looks each value up here with
        /// First, so the pool must hold every value from 0 to the largest maximum requested, or
        /// First throws.
        /// </summary>
        public ObservableCollection<ListItemModel> HighBitsMaskValues { get; set; }
        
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

            // A change to any of the three resolutions or the sensor type, or a null or empty
            // name, triggers a recompute; other names are ignored.
            if (!string.IsNullOrEmpty(propertyName) && propertyName != Resources.Strings.Prop_DB_HwSensorResolution && propertyName != Resources.Strings.Prop_DB_SwSensorResolution && propertyName != Resources.Strings.Prop_DB_RotaryMultiturnResolution && propertyName != Resources.Strings.Prop_DB_SensorType)
            {
                return;
            }

            var propItemHighBits = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_HighBitsMask) as PropItem<ListItemModel>;
            if (propItemHighBits != null)
            {
                // Creates the list on first use so UpdateValuesList can read its count.
                if (propItemHighBits.ValuesList == null)
                {
                    propItemHighBits.ValuesList = new BetterObservableCollection<ListItemModel>();
                }

                SerialAbsoluteSensorModel serialAbsoluteSensor = model as SerialAbsoluteSensorModel;
                if (serialAbsoluteSensor != null)
                {
                    // Linear example: hardware 20 and software 17 give 3, so masks 0 to 3 are
                    // offered. A negative difference is not floored and makes UpdateValuesList
                    // empty the list.
                    int maxValue = serialAbsoluteSensor.HwSensorResolution - serialAbsoluteSensor.SwSensorResolution;
                    if (!serialAbsoluteSensor.IsLinear)
                    {
                        // Non-linear sensors use the multiturn bits floored at 0, ignoring the
                        // resolution difference; 12 multiturn bits give 12 before the cap below.
                        maxValue = Math.Max(0, serialAbsoluteSensor.RotaryMultiturnResolution);
                    }
                    // Caps the maximum, so 12 becomes 8.
                    maxValue = Math.Min(maxValue, 8);

                    UpdateValuesList(maxValue, propItemHighBits);

                    // If the sensor's mask is not in the resized list, the selection becomes null.
                    if (propItemHighBits.Value == null || (HighBitsMask)propItemHighBits.Value.Value != serialAbsoluteSensor.HighBitsMask)
                    {
                        propItemHighBits.Value = propItemHighBits.ValuesList.FirstOrDefault(x => (HighBitsMask)x.Value == serialAbsoluteSensor.HighBitsMask);
                    }

                    // Returning here keeps the Hiperface branch from also running for a model that
                    // matched this type.
                    return;
                }

                SerialAbsoluteHiperfaceSensorModel hiperfaceSensor = model as SerialAbsoluteHiperfaceSensorModel;
                if (hiperfaceSensor != null)
                {
                    int maxValue = 8;
                    if (!hiperfaceSensor.IsLinear)
                    {
                        // Non-linear example: 5 multiturn bits give masks 0 to 5; a negative value
                        // gives only 0.
                        maxValue = Math.Min(maxValue, Math.Max(0, hiperfaceSensor.RotaryMultiturnResolution));
                    }

                    UpdateValuesList(maxValue, propItemHighBits);

                    if (propItemHighBits.Value == null || (HighBitsMask)propItemHighBits.Value.Value != hiperfaceSensor.HighBitsMask)
                    {
                        propItemHighBits.Value = propItemHighBits.ValuesList.FirstOrDefault(x => (HighBitsMask)x.Value == hiperfaceSensor.HighBitsMask);
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes items from the highBitsMask list in the prop.
        /// </summary>
        /// <param name="maxValue">The max value allowed in the list.</param>
        /// <param name="prop">The auto HIGHBITSMASK property (i.e. list items that are shown in the PropertyGrid).</param>
        private void UpdateValuesList(int maxValue, PropItem<ListItemModel> prop)
        {
            // Add items up to the max value
            if (prop.ValuesList.Count < maxValue + 1)
            {
                // Appends by value, starting at the current count, which assumes the list holds 0
                // to Count - 1 in order. With 3 items and maxValue 5, values 3, 4 and 5 are added.
                for (int i = prop.ValuesList.Count; i <= maxValue; i++)
                {
                    prop.ValuesList.Add(HighBitsMaskValues.First(x => (int)x.Value == i));
                }
            }
            else // Remove items to the max value
            {
                // Trims from the end: with 9 items and maxValue 4, indices 8 down to 5 are
                // removed.
                for (int i = prop.ValuesList.Count - 1; i > maxValue; i--)
                {
                    prop.ValuesList.Remove(prop.ValuesList[i]);
                }
            }
        }
    }
}
