using SyreLio.Tuner.Model;
using System;

namespace SyreLio.Tuner.Model.Feedback
{
    /// <summary>
    /// SensorEventArgs - used when sensor changed - event
    /// </summary>
    public class SensorEventArgs : EventArgs
    {
        /// <summary>
        /// Old Sensor before change
        /// </summary>
        public SensorBaseModel OldSensor { get; set; }
    }

    /// <summary>
    /// Carries the socket that was in place before the change, so handlers can compare it with the
    /// new one.
    /// </summary>
    public class SocketEventArgs : EventArgs
    {
        /// <summary>
        /// Old Socket
        /// </summary>
        public Socket OldSocket { get; set; }
    }

    /// <summary>
    /// Carries the sensor type that was in place before the change.
    /// </summary>
    public class SensorTypeEventArgs : EventArgs
    {
        /// <summary>
        /// Old SensorType
        /// </summary>
        public SensorTypeEnum OldSensorType { get; set; }
    }

    /// <summary>
    /// Carries the control function that was in place before the change.
    /// </summary>
    public class ControlFunctionEventArgs : EventArgs
    {
        /// <summary>
        /// Old ControlFunctionEnum
        /// </summary>
        public ControlFunctionEnum OldControlFunction { get; set; }
    }
}
