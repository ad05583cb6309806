/*
 * Swaps the value list of the HwSensorResolution property between linear and rotary choices for a
 * BiSS sensor. It runs on a full refresh or a SensorType change, then re-selects the item matching
 * the model's HwSensorResolution.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;


#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class BiSSHwResolutionValuesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Both lists are supplied by whoever configures the handler and must be set before Execute
        /// runs.
        /// </summary>
        public BetterObservableCollection<ListItemModel> RotaryValues { get; set; }
        public BetterObservableCollection<ListItemModel> LinearValues { get; set; }

        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName,
                            out bool refresh)
        {
            refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != "SensorType")
                return;

            var sensor = model as SerialAbsoluteBiSSPortASensorModel;

            var hwSensorResolutionProperty =
                propertyList.FirstOrDefault(x => x.Name == "HwSensorResolution") as PropItem<ListItemModel>;

            if (sensor != null && hwSensorResolutionProperty != null)
            {
                if (sensor.IsLinear)
                    hwSensorResolutionProperty.ValuesList = LinearValues;
                else
                    hwSensorResolutionProperty.ValuesList = RotaryValues;

                // Re-selects when nothing is selected or the selected item's integer differs. For
                // example, with model resolution 17 and item 16 selected, it picks the item valued
                // 17, or null if the new list has no such item. refresh stays false.
                if (hwSensorResolutionProperty.Value == null ||
                    (int) hwSensorResolutionProperty.Value.Value != sensor.HwSensorResolution)
                {
                    hwSensorResolutionProperty.Value = hwSensorResolutionProperty.ValuesList.FirstOrDefault(x => (int) x.Value == sensor.HwSensorResolution);
                }
            }
        }

        #endregion
    }
}
