/*
 * Keeps the error-bit-number drop-down of a generic serial protocol sensor in step with its
 * protocol bit count, offering bit indices 0 up to ProtocolBits - 1, with at most 64 entries.
 * Items come from a 64-entry cache built once per handler instance, so the same item objects are
 * added and later removed. After resizing, the selection is re-pointed at the item matching the
 * sensor's ErrorBitNumber. Refresh is never set here.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using Resources = SyreLio.Core.Resources;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class ErrorBitNumberValuesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Built lazily on the first run and kept for the handler's lifetime; index i holds the
        /// item whose value is i.
        /// </summary>
        private ObservableCollection<ListItemModel> _errorBitNumberValues;
        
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

            if (!string.IsNullOrEmpty(propertyName) && propertyName != Resources.Strings.Prop_DB_ProtocolBits)
            {
                return;
            }

            GenericProtocolSerialSensorModel sensor = model as GenericProtocolSerialSensorModel;
            var propItemErrorBitNumber = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_ErrorBitNumber) as PropItem<ListItemModel>;
            if (sensor != null && propItemErrorBitNumber != null)
            {
                if (this._errorBitNumberValues == null)
                {
                    this._errorBitNumberValues = new ObservableCollection<ListItemModel>();
                    for (int i = 0; i < 64; i++)
                    {
                        this._errorBitNumberValues.Add(new ListItemModel { Value = i, DisplayName = i.ToString() });
                    }
                }

                // Takes the last item's value as the current upper bound, so the list must be
                // non-empty and kept in ascending order.
                int maxValue = (int)propItemErrorBitNumber.ValuesList[propItemErrorBitNumber.ValuesList.Count - 1].Value;

                // Grows the list. With maxValue 7 and ProtocolBits 12, indices 8 to 11 are
                // appended, and never past the cache's 64 items.
                for (int i = maxValue + 1; i < sensor.ProtocolBits && i < this._errorBitNumberValues.Count; i++)
                {
                    propItemErrorBitNumber.ValuesList.Add(this._errorBitNumberValues[i]);
                }

                // Shrinks the list. With maxValue 11 and ProtocolBits 8, indices 11 down to 8 are
                // removed, leaving 0 to 7.
                for (int i = maxValue; i >= sensor.ProtocolBits && i >= 0; i--)
                {
                    propItemErrorBitNumber.ValuesList.Remove(this._errorBitNumberValues[i]);
                }

                // If the sensor's bit is no longer offered, FirstOrDefault gives null and the
                // selection is cleared.
                if (propItemErrorBitNumber.Value == null || (int)propItemErrorBitNumber.Value.Value != sensor.ErrorBitNumber)
                {
                    propItemErrorBitNumber.Value = propItemErrorBitNumber.ValuesList.FirstOrDefault(x => (int)x.Value == sensor.ErrorBitNumber);
                }
            }
        }
    }
}
