/*
 * Shows or hides the six resolution entries of a sensor's property grid: three rotary ones (lines,
 * cycles and counts per revolution) and three linear ones (microns per count, microns per cycle,
 * counts per mm). The sensor's IsLinear flag picks which group can appear, and both groups stay
 * hidden unless the sensor's socket qualifies for resolution. The handler runs on an empty
 * property name, which means a full evaluation, or when one of five socket- or type-related
 * properties changes. It sets refresh when any visibility call reports a change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Gantry;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    /// <summary>
    /// Handler for the visibility of the sensor Resolution.
    /// </summary>
    public class ResolutionVisibilityHandler : IModelPropertyChangedHandler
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
            // Assigned before any early return so callers see false whenever nothing is evaluated.
            refresh = false;

            // If the socket was not changed - skip irrelevant actions
            if (!string.IsNullOrEmpty(propertyName) && propertyName != ConstFeedback.ControlFunctionsPropertyName &&
                propertyName != ConstFeedback.SensorTypePropertyName &&
                propertyName != ConstFeedback.IsOnLoadPropertyName &&
                propertyName != ConstFeedback.IsOnMotorPropertyName &&
                propertyName != ConstFeedback.IsGantryMasterDualLoopPropertyName)
            {
                return;
            }

            // A model that is not a SensorBaseModel leaves the grid and refresh untouched.
            SensorBaseModel sensorModel = model as SensorBaseModel;
            if (sensorModel != null)
            {
                bool isGantryMaster = sensorModel is GantryMasterSensorModel;
                bool isSocketForResulution;
                // In dual-loop gantry master mode the socket qualifies only if the sensor is on
                // the load or on the motor; otherwise any nonzero ControlFunctions value qualifies
                // it.
                if (sensorModel.IsGantryMasterDualLoop)
                {
                    isSocketForResulution = sensorModel.IsOnLoad || sensorModel.IsOnMotor;
                }
                else
                {
                    isSocketForResulution = sensorModel.ControlFunctions != 0;
                }

                // Master Gantry Always enable.
                if (isGantryMaster)
                {
                    // A gantry master sensor overrides both rules above and always qualifies.
                    isSocketForResulution = true;
                }

                // Rotary entries need !IsLinear and linear entries need IsLinear, so at most one
                // group of three is visible. Example: a linear sensor with nonzero
                // ControlFunctions shows the three micron/mm entries and hides the three
                // per-revolution ones; with ControlFunctions 0 (not gantry) all six are hidden.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.LinesPerRevolutionPropertyName, isSocketForResulution && !sensorModel.IsLinear))
                {
                    // refresh is only ever raised, never reset, so one changed entry is enough;
                    // every later call still runs.
                    refresh = true;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.CyclesPerRevolutionPropertyName, isSocketForResulution && !sensorModel.IsLinear))
                {
                    refresh = true;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.CountsPerRevolutionPropertyName, isSocketForResulution && !sensorModel.IsLinear))
                {
                    refresh = true;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.MicronsPerCountPropertyName, isSocketForResulution && sensorModel.IsLinear))
                {
                    refresh = true;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.MicronsPerCyclePropertyName, isSocketForResulution && sensorModel.IsLinear))
                {
                    refresh = true;
                }

                if (HandlersHelper.ChangePropertyVisibility(propertyList, ConstFeedback.CountsPerMMPropertyName, isSocketForResulution && sensorModel.IsLinear))
                {
                    refresh = true;
                }
            }
        }
    }
}
