using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class ResolverFrequencyValuesHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Execute the handler
        /// </summary>
        /// <param name="model">
        /// the model to change
        /// </param>
        /// <param name="propertyList">
        /// the list of its properties
        /// </param>
        /// <param name="propertyName">
        /// the name of the property that was just changed
        /// </param>
        /// <param name="refresh">
        /// a parameter that define if it's necessary to update the propertyList
        /// </param>
        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            // If the sample time was not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.TSPropertyName)
            {
                return;
            }

            SensorBaseModel sensorModel = model as SensorBaseModel;
            // Only models that have the resolver frequency field are updated.
            var item = propertyList.FirstOrDefault(x => x.Name == ConstFeedback.ResolverFrequencyIndexPropertyName);
            if (sensorModel != null && item != null)
            {
                // Initialize display name without init event (cause event too heavy).
                item.ValuesList[0].DisplayName = Math.Round(1000d / sensorModel.TS, 1).ToString();
                item.ValuesList[1].DisplayName = Math.Round(500d / sensorModel.TS, 1).ToString();
                item.ValuesList[2].DisplayName = Math.Round(250d / sensorModel.TS, 1).ToString();
                item.ValuesList[3].DisplayName = Math.Round(125d / sensorModel.TS, 1).ToString();
            }
        }
    }
}
