/*
 * Keeps the PWMPin choice of a PWM duty-cycle sensor limited to the pins the sensor reports as
 * legal. It runs on a full refresh or a change of Socket, OtherSensor or PWMPin. Execute first
 * moves an unset or illegal pin to the first legal one, then SetPinSelectionValuesForProperty
 * rebuilds the value list and the selection to match.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class PWMPinSelectionValuesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Must hold at least three items, one per pin slot, in slot order; slot j pairs with
        /// illegalPins[j], which Execute indexes by pin value minus one.
        /// </summary>
        public ObservableCollection<ListItemModel> PinSelectionValues;

        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName,
                            out bool refresh)
        {
            refresh = false;

            if(!string.IsNullOrEmpty(propertyName) && propertyName != "Socket" && propertyName != "OtherSensor" && propertyName != "PWMPin")
                return;

            var sensor = model as PWMDutyCyclePortASensorModel;
            if (sensor != null && sensor.Socket!=null)
            {
                var illegalPins = sensor.GetIllegalPins();

                var pwmPinProperty = propertyList.FirstOrDefault(x => x.Name == "PWMPin") as PropItem<ListItemModel>;
                if (pwmPinProperty != null)
                {
                    // NC is tested first, so it is never used as an index. When every pin is
                    // illegal, the model value is left unchanged.
                    if (sensor.PWMPin == PinSelection.NC || illegalPins[(int) sensor.PWMPin-1])
                    {
                        if (!illegalPins.All(x => x))
                        {
                            sensor.PWMPin = sensor.GetFirstLegalPin(illegalPins, false);
                        }
                    }

                    SetPinSelectionValuesForProperty(illegalPins, pwmPinProperty, sensor.PWMPin);
                }
            }
        }

        private void SetPinSelectionValuesForProperty(bool[] illegalPins, PropItem<ListItemModel> prop,
                                                      PinSelection modelValue)
        {
            if (prop.ValuesList == null)
                prop.ValuesList = new BetterObservableCollection<ListItemModel>();

            // i counts the legal items placed so far, so inserts keep PinSelectionValues order.
            // With illegal flags false, true, false, the list ends up holding items 0 and 2 in
            // that order.
            var i = 0;
            for (var j = 0; j < 3; j++)
            {
                if (illegalPins[j])
                    prop.ValuesList.Remove(PinSelectionValues[j]);
                else
                {
                    if (!prop.ValuesList.Contains(PinSelectionValues[j]))
                        prop.ValuesList.Insert(i, PinSelectionValues[j]);
                    i++;
                }
            }


            if (prop.ValuesList.Count == 0)
            {
                prop.Value = null;
                return;
            }

            if (prop.Value == null || (PinSelection) prop.Value.Value != modelValue)
            {
                prop.Value = prop.ValuesList.FirstOrDefault(x => (PinSelection) x.Value == modelValue);
                // The model value has no legal item, so its display name is shown as plain text
                // and the property is marked invalid.
                if (prop.Value == null)
                {
                    var tempListItemModel =
                        PinSelectionValues.FirstOrDefault(x => (PinSelection) x.Value == modelValue);
                    if (tempListItemModel != null)
                        prop.CurrentText = tempListItemModel.DisplayName;

                    prop.IsValid = false;
                }
            }
        }

        #endregion
    }
}
