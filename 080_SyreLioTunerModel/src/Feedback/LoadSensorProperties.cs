/*
 * Configures load-side feedback by overriding MainSensorProperties hooks, and the base handlers
 * run first in both change callbacks. It picks which socket carries the load sensor from the axis,
 * feedback and operation mode settings. It decides when load feedback is enabled and keeps the
 * sensor's IsOnLoad flag in step with that state.
 */
using SyreLio.Core.Base;
using System.Linq;
using SensorID = SyreLio.Tuner.Model.Feedback.SensorID;
using System;

namespace SyreLio.Tuner.Model.Feedback
{
    public class LoadSensorProperties : MainSensorProperties
    {
        protected override void OnSensorChanged(SensorBaseModel old)
        {
            base.OnSensorChanged(old);

            // The replaced sensor is marked as off the load, and the new one is marked only while
            // load feedback is enabled.
            if (old != null)
            {
                old.IsOnLoad = false;
            }
            if (Sensor != null && IsEnabled)
            {
                Sensor.IsOnLoad = true;
            }
        }

        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();

            if (Sensor != null)
            {
                Sensor.IsOnLoad = IsEnabled;
            }
        }

        protected override Socket GetSocket()
        {
            // Gantry and planar axes use fixed choices: with dual feedback, the first commutation
            // socket or else index 2; otherwise index 3. The socket list needs enough entries for
            // these indexes.
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry || ConfigModel.AxisControlConfig == AxisControlEnum.Planar)
            {
                if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
                {
                    Socket socket = AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0);
                    if (socket != null)
                    {
                        return AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0);
                    }
                    else
                    {
                        return (AllSockets[2]);
                    }
                }

                return (AllSockets[3]);
            }

            // In position mode, the socket doing position control is used, or null if there is
            // none.
            if (ConfigModel.OperationModeConfig == OperationModeEnum.Position)
            {
                return AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Position) != 0);
            }

            Socket dest = null;
            dest = AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Velocity) != 0);
            if (dest != null)
            {
                return dest;
            }

            // With no velocity socket, a commutation socket decides the rest. Under dual feedback
            // it is itself the result, or else the first socket with no function is used.
            dest = AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0);

            if (ConfigModel.FeedbackConfig == FeedbackEnum.Dual)
            {
                if (dest != null)
                {
                    return dest;
                }
                return AllSockets.FirstOrDefault(s => s.ControlFunctions == ControlFunctionEnum.None);
            }

            // In single feedback with a commutation socket present, the first function-free socket
            // is returned. Otherwise the loop skips the first function-free socket and returns the
            // second. For example, function-free sockets A and B give B, and A alone gives null.
            if (dest != null)
            {
                return AllSockets.FirstOrDefault(s => s.ControlFunctions == ControlFunctionEnum.None);
            }

            bool first = false;
            foreach (Socket s in AllSockets)
            {
                if (s.ControlFunctions == ControlFunctionEnum.None)
                {
                    if (first)
                    {
                        return s;
                    }

                    first = true;
                }
            }

            return null;
        }

        protected override bool GetIsRotary()
        {
            return (ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.RotaryMotorRotaryLoad ||
                    ConfigModel.ElectroMechanicalConfig == ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear);
        }

        /// <summary>
        /// True for dual feedback and for single feedback placed on the load. Other single
        /// settings, no feedback, and any unlisted value give false.
        /// </summary>
        protected override bool GetIsEnabled()
        {
            switch (ConfigModel.FeedbackConfig)
            {
                case FeedbackEnum.Dual:
                    return true;
                case FeedbackEnum.Single:
                    switch (ConfigModel.SingleFeedbackConfig)
                    {
                        case SingleFeedbackEnum.RotaryFeedbackOnMotor:
                        case SingleFeedbackEnum.LinearFeedbackOnMotor:
                        case SingleFeedbackEnum.RotaryFeedback:
                        case SingleFeedbackEnum.LinearFeedback:
                            return false;
                        case SingleFeedbackEnum.RotaryFeedbackOnLoad:
                        case SingleFeedbackEnum.LinearFeedbackOnLoad:
                            return true;
                    }
                    break;
                case FeedbackEnum.NoFeedback:
                    return false;
            }

            return false;
        }
    }
}
