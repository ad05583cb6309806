using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Visibility handler. The HighBitsMask property is in another handler since there is more than one condition that influences whether it appears. It should be made visible if either this condition or those are met.
    /// </summary>
    public class HighBitsMaskVisibilityHandler : IModelPropertyChangedHandler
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
            // refresh starts false so an early return reports that nothing in the grid changed.
            refresh = false;

            // If the sensor type was not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.SensorTypePropertyName)
            {
                return;
            }

            SerialAbsoluteSensorModel sensorModel = model as SerialAbsoluteSensorModel;
            if (sensorModel != null)
            {
                // Firmware is checked only when a drive is selected and connected; without a
                // connection the version is unknown and the field is allowed.
                bool isValidFw = sensorModel.PageModel != null && sensorModel.PageModel.ToolModel.SelectedDrive != null && sensorModel.PageModel.ToolModel.SelectedDrive.Connected;
                // With no connected drive validAbsFw is true, so the firmware limit only hides the
                // field when a connected drive reports an older main version.
                bool validAbsFw = !isValidFw ||
                                  sensorModel.PageModel.ToolModel.SelectedDrive.FirmwareMainVersion >=
                                  NotationConventions.SineSweepUnitsFirmwareVersion;

                // Visible only for linear serial absolute sensors; the rotary case is decided in
                // RotaryMultiturnResolutionVisibilityHandler.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "HighBitsMask", validAbsFw && sensorModel.IsLinear))
                {
                    refresh = true;
                }
            }
        }
    }
}
