/*
 * Models one connector that holds at most one sensor, keeps that sensor's link back to its socket
 * in step, and writes each assignment into the page model's parameters. Assigning a sensor first
 * detaches it from any other socket, so each sensor sits in one socket at a time. Control
 * functions are a flag set, and each set flag writes this socket's number into its own parameter
 * unless the call is marked as initialization. Listeners learn of changes through PropertyChanged
 * and three typed events that carry the previous value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace SyreLio.Tuner.Model.Feedback
{
    /// <summary>
    /// Represents a Socket AKA connector
    /// </summary>
    public class Socket : INotifyPropertyChanged
    {
        /// <summary>
        /// Receives every parameter write made by this socket; set only by the constructor.
        /// </summary>
        private ParametersPageModel _pageModel;


        private ControlFunctionEnum controlFunctions;
        private SensorBaseModel sensor;
        private SensorTypeEnum sensorType;
        private double position;

        public event EventHandler<ControlFunctionEventArgs> FunctionChanged;

        public event EventHandler<SensorTypeEventArgs> SensorTypeChanged;

        public event EventHandler<SensorEventArgs> SensorChanged;

        #region Constructors

        public Socket(ParametersPageModel pageModel)
        {
            _pageModel = pageModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Represents the function of the socket
        /// </summary>
        public ControlFunctionEnum ControlFunctions
        {
            get { return controlFunctions; }
        }

        public SocketEnum SocketNum { set; get; }

        public SensorBaseModel Sensor
        {
            get { return sensor; }
            set
            {
                // Reassigning the current sensor is a no-op, with no parameter write and no
                // events.
                if (value != sensor)
                {
                    SensorBaseModel oldSensor = sensor;

                    // Clearing the sensor on its previous socket runs that socket's setter with
                    // null, which writes 0 to its parameter and raises its events before this
                    // socket changes.
                    if (value != null && value.Socket != null)
                    {
                        Socket socket = value.Socket;
                        socket.Sensor = null;
                    }

                    sensor = value;

                    // The replaced sensor stops pointing at this socket, so neither side keeps a
                    // stale link.
                    if (oldSensor != null)
                    {
                        oldSensor.Socket = null;
                    }

                    if (sensor == null)
                    {
                        // The name is "CA[4" followed by the socket number, so socket 3 gives
                        // "CA[43]"; 0 marks the socket as empty.
                        _pageModel.SafelyUpdateParamByFullName("CA[4" + (int)SocketNum + "]", 0);
                    }
                    else
                    {
                        _pageModel.SafelyUpdateParamByFullName("CA[4" + (int)SocketNum + "]", (int)value.SensorID);
                        // The back-link is set only after the field, so both sides agree once the
                        // setter returns.
                        sensor.Socket = this;
                    }

                    RaisePropertyChanged("Sensor");
                    // Sensors is derived from Sensor, so its bindings need refreshing too.
                    RaisePropertyChanged("Sensors");

                    if (SensorChanged != null)
                    {
                        // OldSensor may be null when the socket was empty.
                        SensorChanged(this, new SensorEventArgs { OldSensor = oldSensor });
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an empty socket, otherwise a new one-element list on each read.
        /// </summary>
        public List<SensorBaseModel> Sensors
        {
            get
            {
                if (Sensor == null)
                {
                    return null;
                }
                return new List<SensorBaseModel> { Sensor };
            }
        }

        public SensorTypeEnum SensorType
        {
            get { return sensorType; }
            set
            {
                // Only SensorTypeChanged is raised here; no PropertyChanged and no parameter
                // write.
                if (sensorType != value)
                {
                    SensorTypeEnum oldSensorType = sensorType;
                    sensorType = value;

                    if (SensorTypeChanged != null)
                    {
                        SensorTypeChanged(this, new SensorTypeEventArgs { OldSensorType = oldSensorType });
                    }
                }
            }
        }

        public double Position
        {
            get { return position; }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                position = value;
                RaisePropertyChanged("Position");
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs the PropertyChanged event.
        /// </summary>
        /// <param name="name">The name.</param>
        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Sets the control functions.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="onInit">if set to <c>true</c> [on init].</param>
        public void SetControlFunctions(ControlFunctionEnum value, bool onInit)
        {
            if (controlFunctions != value)
            {
                ControlFunctionEnum oldControlFunction = controlFunctions;
                controlFunctions = value;
                // With onInit true, the field and event still update but no parameters are
                // written.
                if (!onInit)
                {
                    // Each set flag writes separately: Velocity to CA[46], Position to CA[45],
                    // Commutation to CA[47]. Velocity|Position writes two entries, and cleared
                    // flags write nothing.
                    if ((controlFunctions & ControlFunctionEnum.Velocity) != 0)
                    {
                        _pageModel.SafelyUpdateParamByFullName("CA[46]", (int)SocketNum);
                    }
                    if ((controlFunctions & ControlFunctionEnum.Position) != 0)
                    {
                        _pageModel.SafelyUpdateParamByFullName("CA[45]", (int)SocketNum);
                    }
                    if ((controlFunctions & ControlFunctionEnum.Commutation) != 0)
                    {
                        _pageModel.SafelyUpdateParamByFullName("CA[47]", (int)SocketNum);
                    }
                }
                // Raised whether or not onInit is set, with the previous flag set as
                // OldControlFunction.
                if (FunctionChanged != null)
                {
                    FunctionChanged(this, new ControlFunctionEventArgs { OldControlFunction = oldControlFunction });
                }
            }
        }

        #endregion
    }
}
