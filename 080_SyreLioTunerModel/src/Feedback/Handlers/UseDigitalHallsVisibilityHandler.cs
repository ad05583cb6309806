/*
 * Shows the UseDigitalHalls grid row only for a SensorBaseModel that is a commutation sensor and
 * not a stepper. It rechecks on control function, sensor type or stepper changes, or on a full
 * update. The refresh flag is set only when the row's visibility changed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class UseDigitalHallsVisibilityHandler: IModelPropertyChangedHandler
    {
        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != "ControlFunctions" && propertyName != "SensorType" && propertyName != "IsStepper")
            {
                return;
            }

            SensorBaseModel sensor = model as SensorBaseModel;
            if (sensor != null)
            {
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "UseDigitalHalls", sensor.IsCommutationSensor() && !sensor.IsStepper))
                {
                    refresh = true;
                }
            }
        }

        #endregion
    }
}
