/*
 * Rebuilds the first-clock-delay drop-down when the clock frequency changes, offering 16 delays
 * for 0 to 15 clock periods, each rounded to one decimal. Existing items with an equal delay value
 * are reused, so the current selection object can survive the rebuild. The selection then moves to
 * the first delay at or above the sensor's FirstClockDelay, or to the longest delay if none is
 * that large.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using Resources = SyreLio.Core.Resources;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class FirstClockDelayValuesHandler : IModelPropertyChangedHandler
    {
        private BetterObservableCollection<ListItemModel> _firstClockDelayValues;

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

            if (!string.IsNullOrEmpty(propertyName) && propertyName != Resources.Strings.Prop_DB_ClockFrequency)
            {
                return;
            }

            IClockFrequencyWithDelay sensor = model as IClockFrequencyWithDelay;
            var propItemFirstDelay = propertyList.FirstOrDefault(x => x.Name == Resources.Strings.Prop_DB_FirstClockDelay) as PropItem<ListItemModel>;
            // A zero or negative frequency skips the rebuild, which keeps the division below well
            // defined.
            if (sensor != null && propItemFirstDelay != null && sensor.ClockFrequency > 0)
            {
                if (propItemFirstDelay.ValuesList == null)
                {
                    propItemFirstDelay.ValuesList = new BetterObservableCollection<ListItemModel>();
                }

                // A fresh collection on every run; it replaces the shown list wholesale instead of
                // editing it in place.
                _firstClockDelayValues = new BetterObservableCollection<ListItemModel>();
                for (int i = 0; i <= 15; i++)
                {
                    // The delay of i periods is scaled by 1000 and rounded to 0.1. With frequency
                    // 500 and i = 3, this gives 3 / 500 * 1000 = 6.0. The frequency is cast to int
                    // before dividing.
                    var delay = Math.Round((double)i / (int)sensor.ClockFrequency * 1000, 1);

                    // Exact match on the rounded value; a match reuses the existing object,
                    // otherwise a new item is shown with one decimal.
                    var itemExists = propItemFirstDelay.ValuesList.FirstOrDefault(x => (double)x.Value == delay);
                    if (itemExists == null)
                    {
                        _firstClockDelayValues.Add(new ListItemModel { Value = delay, DisplayName = StringHelper.ToString(delay, "0.0")});
                    }
                    else
                    {
                        _firstClockDelayValues.Add(itemExists);
                    }
                }

                // From here on, lookups and the selection use the rebuilt list, which is ascending
                // because i rises and the frequency is positive.
                propItemFirstDelay.ValuesList = _firstClockDelayValues;

                // Rounds up: with delays 0.0, 2.0, 4.0 and FirstClockDelay 3.1, the 4.0 item is
                // chosen.
                var firstClockDelayProp = propItemFirstDelay.ValuesList.FirstOrDefault(x => (double)x.Value >= sensor.FirstClockDelay);
                if (propItemFirstDelay.Value == null || firstClockDelayProp != propItemFirstDelay.Value)
                {
                    if (firstClockDelayProp == null)
                    {
                        // The sensor's delay exceeds every option (for example 40.0 against a
                        // maximum of 30.0 at 500), so the last and largest item is used.
                        firstClockDelayProp = propItemFirstDelay.ValuesList.Last();
                    }
                    propItemFirstDelay.Value = firstClockDelayProp;
                }
            }
        }
    }
}
