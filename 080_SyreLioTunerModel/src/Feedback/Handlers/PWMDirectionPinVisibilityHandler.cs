/*
 * Shows the DirectionPin property only when a PWM duty-cycle sensor's PWMSignals is
 * PWM_WithDirection, and sets refresh when that visibility changes. Other model types leave the
 * list untouched.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.Miscellaneous;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class PWMDirectionPinVisibilityHandler : IModelPropertyChangedHandler
    {
        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName,
                            out bool refresh)
        {
            refresh = false;
            // A null or empty property name means the check runs regardless of which property
            // changed.
            if (!string.IsNullOrEmpty(propertyName) && propertyName != "PWMSignals")
                return;

            var sensor = model as PWMDutyCyclePortASensorModel;
            if (sensor != null)
            {
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "DirectionPin",
                                                            sensor.PWMSignals == PWMSignals.PWM_WithDirection))
                    refresh = true;
            }
        }
        #endregion
    }
}
