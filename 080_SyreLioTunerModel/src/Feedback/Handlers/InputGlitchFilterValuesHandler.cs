using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Shows exactly the glitch filter field that matches the serial clock frequency.
    /// </summary>
    public class InputGlitchFilterValuesHandler : IModelPropertyChangedHandler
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

            // If the clock frequency was not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.ClockFrequencyPropertyName)
            {
                return;
            }

            // The serial absolute model is tried first; otherwise any IClockFrequencyWithDelay
            // model supplies the frequency, and other models are ignored.
            SerialAbsoluteSensorModel sensorModel = model as SerialAbsoluteSensorModel;
            // F2500 is only a default; it is always overwritten or the method returns.
            ClockFrequency clockFrequency = ClockFrequency.F2500;
            if (sensorModel != null)
            {
                clockFrequency = sensorModel.ClockFrequency;
            }
            else
            {
                IClockFrequencyWithDelay serialAbsoluteSensorModel = model as IClockFrequencyWithDelay;
                if (serialAbsoluteSensorModel == null)
                {
                    return;
                }

                clockFrequency = serialAbsoluteSensorModel.ClockFrequency;
            }

            // This test relies on the enum value being the frequency number, so 1250 and below
            // share one filter field.
            if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputGlitchFilter680PropertyName, (int)clockFrequency <= 1250))
            {
                refresh = true;
            }

            // The other three fields each match one exact frequency, so a frequency above 1250
            // outside these leaves all four hidden.
            if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputGlitchFilter360PropertyName, clockFrequency == ClockFrequency.F2500))
            {
                refresh = true;
            }

            if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputGlitchFilter120PropertyName, clockFrequency == ClockFrequency.F4000))
            {
                refresh = true;
            }

            if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.InputGlitchFilter160PropertyName, clockFrequency == ClockFrequency.F5000))
            {
                refresh = true;
            }
        }
    }
}
