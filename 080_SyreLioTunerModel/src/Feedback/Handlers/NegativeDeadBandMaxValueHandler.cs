using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Keeps the negative dead band no larger than the positive one and never above 10.
    /// </summary>
    public class NegativeDeadBandMaxValueHandler : IModelPropertyChangedHandler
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

            // If the positive deadband were not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.PositiveDeadBandPropertyName)
            {
                return;
            }

            AnalogInputNumber1SensorModel sensorModel = model as AnalogInputNumber1SensorModel;
            PropItem<float> item = propertyList.FirstOrDefault(x => x.Name == ConstFeedback.NegativeDeadBandPropertyName) as PropItem<float>;
            if (sensorModel != null && item != null)
            {
                // Example: PositiveDeadBand 4 gives a maximum of 4; PositiveDeadBand 15 gives 10.
                item.MaxValue = Math.Min(sensorModel.PositiveDeadBand, 10f);
            }
        }
    }
}
