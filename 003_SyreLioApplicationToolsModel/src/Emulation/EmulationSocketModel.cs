using System;
using System.Linq;

namespace SyreLio.ApplicationTools.Model.Emulation
{
    /// <summary>
    /// Socket model.
    /// </summary>
    public class EmulationSocketModel:System.ComponentModel.INotifyPropertyChanged
    {
        int _socketNum;
        string _sensorName;
        bool _isForFeedbackBuffering;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="socketNum">Socket number on controller</param>
        public EmulationSocketModel(System.Int32 socketNum)
        {
            // No handler can be attached yet, so this raises no event; a socket number of 0 equals
            // the field default and leaves it unchanged.
            SocketNum = socketNum;
        }

        /// <summary>
        /// Socket number on controller.
        /// </summary>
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
                    // The name string must match the property name exactly, or bound views will
                    // not refresh.
                    OnPropertyChanged("SocketNum");
                }
            }
        }

        /// <summary>
        /// Name of sensor which was read from EEPROM.
        /// </summary>
        public string SensorName
        {
            get
            {
                return _sensorName;
            }
            set
            {
                // String != compares by value, so assigning an equal name raises no event.
                if (_sensorName != value)
                {
                    _sensorName = value;
                    OnPropertyChanged("SensorName");
                    OnPropertyChanged("Description");
                }
            }
        }
        #region INotifyPropertyChanged Members

        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Notify about all properties change.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Is socket used for buffering encoder feedback.
        /// </summary>
        public bool IsForFeedbackBuffering
        {
            get { return _isForFeedbackBuffering; }
            set
            {
                // Skipping equal values avoids redundant refreshes of bound views.
                if (_isForFeedbackBuffering != value)
                {
                    _isForFeedbackBuffering = value;
                    OnPropertyChanged("IsForFeedbackBuffering");
                }

            }
        }
    }
}
