/*
 * Updates which BiSS-general sensor properties are shown in the property grid. It runs on a full
 * refresh or when ResolutionType, SensorType or DriveVersion changes, and sets refresh whenever
 * ChangePropertyVisibility reports a change.
 */
#region

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;

#endregion


namespace SyreLio.Tuner.Model.Feedback.Handlers
{
    public class BiSSGeneralPropertiesVisibilityHandler : IModelPropertyChangedHandler
    {
        #region IModelPropertyChangedHandler Members

        public void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName,
                            out bool refresh)
        {
            refresh = false;

            if (!string.IsNullOrEmpty(propertyName) && 
                propertyName != "ResolutionType" && 
                propertyName != "SensorType" && 
                propertyName != "DriveVersion"
                )
                return;

            // Other model types fall through without touching the list.
            var sensor = model as SerialAbsoluteBiSSGeneralPortASensorModel;

            if (sensor != null)
            {
                // ResolutionType needs serial data polling support and a non-linear sensor, while
                // BissMode needs only polling support.
                var dataPollingSupported = sensor.SupportSerialDataPolling();
               
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "ResolutionType", dataPollingSupported && !sensor.IsLinear))
                    refresh = true;

                if (HandlersHelper.ChangePropertyVisibility(propertyList, "BissMode", dataPollingSupported))
                    refresh = true;

                // A binary resolution shows SwSensorResolution and makes CountsPerRevolution
                // read-only. Changing the read-only flag does not set refresh.
                var isBinarySensorResulotion = sensor.ResolutionType == GenBissResolutionType.Binary;
                if (HandlersHelper.ChangePropertyVisibility(propertyList, "SwSensorResolution", isBinarySensorResulotion))
                    refresh = true;

                var countsPerRevolutionProperty =
                    propertyList.FirstOrDefault(x => x.Name == "CountsPerRevolution") ;

                if (countsPerRevolutionProperty != null)
                    countsPerRevolutionProperty.IsReadOnly = isBinarySensorResulotion;


            }
        }

        #endregion
    }
}
