using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Sets the upper limit of the input filter frequency from the sample time, and for the analog
    /// sensor caps it unless the limit is cancelled.
    /// </summary>
    public class InputFilterFrequencyMaxValueHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Execute the handler.
        /// </summary>
        /// <param name="model">The feedback model.</param>
        /// <param name="propertyList">The list of the model's properties.</param>
        /// <param name="propertyName">the name of the property that was just changed</param>
        /// <param name="refresh">parameter that defines whether it's necessary to update the propertyList.</param>
        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            // If neither the TS nor the frequency limit cancellation were changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.TSPropertyName && propertyName != ConstFeedback.CancelFrequencyLimitPropertyName)
            {
                return;
            }

            SensorBaseModel sensorModel = model as SensorBaseModel;
            PropItem<float> item = propertyList.FirstOrDefault(x => x.Name == ConstFeedback.InputFilterFrequencyPropertyName) as PropItem<float>;
            if (sensorModel != null && item != null)
            {
                // Testing 3000[Hz] if CancelFrequencyLimit == false
                float maxValue = (float)(0.8 / (2 * sensorModel.TS * Math.Pow(10, -6)));
                AnalogInputNumber1SensorModel analog = sensorModel as AnalogInputNumber1SensorModel;
                if (analog != null)
                {
                    // Only the analog sensor is capped at 3000 Hz, and only when the cap is higher
                    // than the sample-time limit and CancelFrequencyLimit is false.
                    if (maxValue > 3000 && !analog.CancelFrequencyLimit)
                        maxValue = 3000;
                }
                item.MaxValue = maxValue;
            }
        }
    }
}
