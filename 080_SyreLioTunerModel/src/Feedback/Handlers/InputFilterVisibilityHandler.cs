using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Input filter visibility handler.
    /// </summary>
    public class InputFilterVisibilityHandler : IModelPropertyChangedHandler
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

            // If the input filter type was not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.InputFilterTypePropertyName)
            {
                return;
            }

            // Any model exposing IInputFilter is handled; other models leave the grid untouched.
            IInputFilter filterModel = model as IInputFilter;
            if (filterModel != null)
            {
                bool isInputFilterDisabled = filterModel.InputFilterType == InputFilterType.Disabled;
                // Frequency and second parameter show for every filter type except Disabled.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputFilterFrequencyPropertyName, !isInputFilterDisabled))
                {
                    refresh = true;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputFilterSecondParamPropertyName, !isInputFilterDisabled))
                {
                    refresh = true;
                }

                // The third parameter exists only for the notch filter.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputFilterThirdParamPropertyName, filterModel.InputFilterType == InputFilterType.NotchFilter))
                {
                    refresh = true;
                }

                // Change Display name and mix-max values of second param only for analog sensor
                AnalogInputNumber1SensorModel model1 = model as AnalogInputNumber1SensorModel;
                // Limits and label are not touched while the filter is disabled, because the field
                // is hidden then.
                if (!isInputFilterDisabled && model1 != null)
                {
                    PropItem<float> item = propertyList.FirstOrDefault(x => x.Name == ConstFeedback.InputFilterSecondParamPropertyName) as PropItem<float>;
                    if (item != null)
                    {
                        // For the low pass filter the second parameter is a damping ratio, limited
                        // to 0.3 to 0.95.
                        if (filterModel.InputFilterType == InputFilterType.LowPassFilter)
                        {
                            item.MinValue = 0.3f;
                            item.MaxValue = 0.95f;
                            item.DisplayName = Resources.InputFilterDampingDisplayName;
                        }
                        else
                        {
                            // For the other filter types it is a quality factor, limited to 0.1 to
                            // 10.
                            item.MinValue = 0.1f;
                            item.MaxValue = 10;
                            item.DisplayName = Resources.InputFilterQualityFactorDisplayName;
                        }
                    }
                }
            }
        }
    }
}
