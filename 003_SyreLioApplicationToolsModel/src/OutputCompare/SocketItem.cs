/*
 * Observable choice of a sensor socket that holds a display name, the sensor in that socket and
 * the matching selection value. Each setter raises PropertyChanged on every assignment, even when
 * the value does not change.
 */
using SyreLio.Core.Base;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public class SocketItem : ObservableObject
    {

        private string _name;
        private SensorID _sensorID;
        private OutputCompareSensorSelection _value;


        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        
        public SensorID SensorID
        {
            get
            {
                return this._sensorID;
            }
            set
            {
                // Tooltip has no backing field and is computed from SensorID, so it must be
                // notified here or bound views would show stale text.
                _sensorID = value;
                RaisePropertyChanged("SensorID");
                RaisePropertyChanged("Tooltip");
            }
        }
        public OutputCompareSensorSelection Value
        {
            get
            {
                return this._value;
            }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Undefined (no sensor) gets a fixed text; any other sensor takes its name from ModelUtils.
        /// </summary>
        public string Tooltip
        {
            get
            {
                // The Undefined sensor gets a fixed text without calling ModelUtils.
                if (SensorID == SensorID.Undefined)
                    return "No Sensor";
                return ModelUtils.GetSensorName(SensorID);
            }
        }
    }
}
