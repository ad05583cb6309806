using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Handler for the visibility of the rotary sensor RotaryMultiturnResolution.
    /// </summary>
    public class RotaryMultiturnResolutionVisibilityHandler : IModelPropertyChangedHandler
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

            // If the sensor type, encoder type or resolution type were not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.SensorTypePropertyName && 
                propertyName != ConstFeedback.EncoderTypeName && propertyName != ConstFeedback.ResolutionTypeName)
            {
                return;
            }

            SensorBaseModel sensorModel = model as SensorBaseModel;
            if (sensorModel != null)
            {
                // Only rotary sensors can show multiturn resolution; Yaskawa needs the absolute
                // encoder type and generic BiSS the binary resolution type.
                bool isSensorSupported = !sensorModel.IsLinear;
                if (isSensorSupported)
                {
                    var yaskawaModel = sensorModel as SerialAbsoluteYaskawaPortASensorModel;
                    if (yaskawaModel != null)
                    {
                        isSensorSupported = yaskawaModel.EncoderType == YaskawaEncoderType.Absolute;
                    }
                    else
                    {
                        // The BiSS check casts model rather than sensorModel; both refer to the
                        // same object.
                        var biSSModel = model as SerialAbsoluteBiSSGeneralPortASensorModel;
                        if (biSSModel != null)
                        {
                            isSensorSupported = biSSModel.ResolutionType == GenBissResolutionType.Binary;
                        }
                    }
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.RotaryMultiturnResolutionPropertyName, isSensorSupported))
                {
                    refresh = true;
                }

                // Update visibility for high bits mask
                bool isValidFw = sensorModel.PageModel != null && sensorModel.PageModel.ToolModel.SelectedDrive != null && sensorModel.PageModel.ToolModel.SelectedDrive.Connected;
                bool validAbsFw = !isValidFw ||
                                  sensorModel.PageModel.ToolModel.SelectedDrive.FirmwareMainVersion >=
                                  NotationConventions.SineSweepUnitsFirmwareVersion;

                // This combines the linear rule from HighBitsMaskVisibilityHandler with the rotary
                // rule here, so whichever handler runs last does not hide a field the other needs.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.HighBitsMaskPropertyName, validAbsFw && (sensorModel.IsLinear || isSensorSupported)))
                {
                    refresh = true;
                }
            }
        }
    }
}
