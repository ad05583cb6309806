/*
 * Shows or hides the error-bit-logic property of a generic serial protocol sensor, depending on
 * whether an error bit number is selected. It reports through refresh whether the grid needs
 * redrawing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using Resources = SyreLio.Core.Resources;

namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class ErrorBitLogicVisibilityHandler : IModelPropertyChangedHandler
    {
        /// <summary>
        /// Handler for properties changes.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="propertyList"></param>
        /// <param name="propertyName"></param>
        /// <param name="refresh"></param>
        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
        {
            refresh = false;

            // A null or empty property name means a full pass, so this check runs on initial or
            // unspecified changes as well as on an error bit number change.
            if (!string.IsNullOrEmpty(propertyName) && propertyName != Resources.Strings.Prop_DB_ErrorBitNumber)
            {
                return;
            }

            GenericProtocolSerialSensorModel sensor = model as GenericProtocolSerialSensorModel;
            if (sensor != null)
            {
                // An error bit number of -1 or below hides the logic. Refresh is set only when the
                // visibility actually flips: going from 3 to -1 hides it and sets refresh.
                if (HandlersHelper.ChangePropertyVisibility(propertyList, Resources.Strings.Prop_DB_ErrorBitLogic, (sensor.ErrorBitNumber > -1)))
                {
                    refresh = true;
                }
            }
        }
    }
}
