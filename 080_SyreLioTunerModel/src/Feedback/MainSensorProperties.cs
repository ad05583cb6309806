/*
 * Keeps track of the sensor that sits in a main socket, which a subclass picks, and reports
 * changes through events. Subclasses supply the socket, the rotary flag and the enabled flag
 * through the three abstract getters. Setting ConfigModel re-reads the rotary flag and then the
 * enabled flag. Re-reading the enabled flag re-reads the socket and then the sensor, so one config
 * assignment can raise IsRotaryChanged, SocketChanged, SensorChanged and IsEnabledChanged in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace SyreLio.Tuner.Model.Feedback
{
    public abstract class MainSensorProperties : INotifyPropertyChanged
    {
        protected Socket defaultSocket;

        bool isEnabled;
        bool isRotary;

        ApplicationConfigModel configModel;

        SensorBaseModel sensor;


        protected abstract bool GetIsRotary();
        protected abstract bool GetIsEnabled();
        protected abstract Socket GetSocket();

        public bool IsEnabled 
        {
            get { return isEnabled; }
            // Every assignment refreshes the sensor and raises PropertyChanged, even when the
            // value is the same. IsEnabledChanged is raised only when the flag actually flips.
            private set 
            {
                var wasEnabled = isEnabled;

                isEnabled = value;

                RefreshSensor();

                RaisePropertyChanged("IsEnabled");

                if (wasEnabled != isEnabled)
                {
                    OnIsEnabledChanged();
                }
            }
        }

        protected virtual void OnIsEnabledChanged()
        {
            if (IsEnabledChanged != null)
            {
                IsEnabledChanged(this, EventArgs.Empty);
            }
        }
        
        public bool IsRotary { get { return isRotary; } }
        
        public List<Socket> AllSockets { get; set; }
        
        public ApplicationConfigModel ConfigModel 
        {
            get { return configModel; }
            set 
            {
                configModel = value;

                RefreshIsRotary();
                RefreshIsEnabled();
            }
        }

        public Socket DefaultSocket 
        {
            get { return defaultSocket; }
        }

        public SensorBaseModel Sensor 
        {
            get { return sensor; }
            // The value is written into the socket and never into the field. RefreshSensor then
            // reads the socket's sensor back, so if GetSocket returns null the value is dropped
            // and Sensor ends up null. SensorChangingByMain is raised on every assignment, after
            // any SensorChanged.
            set 
            {
                //refresh default socket in case it was changed
                RefreshDefaultSocket();
                
                if (DefaultSocket != null)
                {
                    DefaultSocket.Sensor = value;
                }

                RefreshSensor();

                RaiseSensorChangingByMain();
            }
        }


        public event EventHandler SensorChangingByMain;
        public event EventHandler<SensorEventArgs> SensorChanged;
        public event EventHandler IsRotaryChanged;
        public event EventHandler SocketChanged;
        public event EventHandler IsEnabledChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sensors are compared by reference. SensorChanged carries the previous sensor and is
        /// raised before PropertyChanged.
        /// </summary>
        public void RefreshSensor()
        {
            RefreshDefaultSocket();
            var newSensor = DefaultSocket == null ? null : DefaultSocket.Sensor;

            if (newSensor != sensor)
            {
                var oldSensor = sensor;
                sensor = newSensor;
                OnSensorChanged(oldSensor);

                RaisePropertyChanged("Sensor");
            }
        }

        /// <summary>
        /// SocketChanged is raised only when GetSocket returns a different reference. It comes
        /// before the caller re-reads the sensor from the new socket.
        /// </summary>
        void RefreshDefaultSocket()
        {
            var newSocket = GetSocket();

            if (newSocket != defaultSocket)
            {
                defaultSocket = newSocket;
                
                if (SocketChanged != null)
                {
                    SocketChanged(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void OnSensorChanged(SensorBaseModel old)
        {
            if (SensorChanged != null)
            {
                SensorChanged(this, new SensorEventArgs() { OldSensor = old });
            }
        }

        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void RaiseSensorChangingByMain()
        {
            if (SensorChangingByMain != null)
            {
                SensorChangingByMain(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises only IsRotaryChanged, never PropertyChanged, and only when the value differs.
        /// </summary>
        public void RefreshIsRotary()
        {
            bool newIsRotary = GetIsRotary();

            if (isRotary != newIsRotary)
            {
                isRotary = newIsRotary;

                if (IsRotaryChanged != null)
                {
                    IsRotaryChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Goes through the setter, so the sensor is refreshed even when the flag is unchanged.
        /// </summary>
        public void RefreshIsEnabled()
        {
            IsEnabled = GetIsEnabled();
        }
    }
}
