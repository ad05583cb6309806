/*
 * Holds a socket number and the sensor model placed on it, for property binding. Only SocketNum
 * raises PropertyChanged, and only when the new value differs. SensorModel is assigned silently,
 * so bound views will not refresh when the sensor is swapped.
 */
using System.ComponentModel;

namespace SyreLio.Tuner.Model.Feedback
{
    public class SocketModel : INotifyPropertyChanged
    {
         public event PropertyChangedEventHandler PropertyChanged;
       
        /// <summary>
        /// Socket Number
        /// </summary>
        private int _socketNum;
        private SensorBaseModel _sensorModel;
        /// <summary>
        /// No handler can be attached during construction, so setting SocketNum here raises no
        /// event.
        /// </summary>
        public SocketModel(int socketNum)
        {
            SocketNum = socketNum;
         
        }

        public int SocketNum
        {
            get
            {
                return _socketNum;
            }
            set
            {
                if (_socketNum != value)
                {
                    _socketNum = value;
                    OnPropertyChanged("SocketNum");
                }
            }
        }

        public SensorBaseModel SensorModel
        {
            get { return _sensorModel; }
            set
            {
                _sensorModel = value;
               
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
