/*
 * Adapts the main sensor property page to the motor-side feedback. It keeps each sensor's
 * IsOnMotor flag in step with sensor replacement and with the page's enabled state. It also picks
 * the socket and decides rotary and enabled from the configuration model's axis, operation-mode,
 * feedback and electromechanical settings.
 */
using System.Linq;
using SyreLio.Core;
using SyreLio.Tuner.Model.Properties;

namespace SyreLio.Tuner.Model.Feedback
{
    /// <summary>
    /// Motor sensor Properties            
    /// </summary>
    public class MotorSensorProperties : MainSensorProperties
    {
        /// <summary>
        /// Gets called when the Sensor was changed.
        /// </summary>
        /// <param name="old">The old sensor.</param>
        protected override void OnSensorChanged(SensorBaseModel old)
        {
            // The base handling runs first; then the replaced sensor is released and the new one
            // is flagged.
            base.OnSensorChanged(old);

            if (old != null)
            {
                // The old sensor is cleared even when the page is disabled.
                old.IsOnMotor = false;
            }

            if (Sensor != null && IsEnabled)
            {
                // A new sensor is marked as on the motor only while the page is enabled.
                Sensor.IsOnMotor = true;
            }
        }

        /// <summary>
        /// Gets called when IsEanbled was changed.
        /// </summary>
        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();
            if (Sensor != null)
            {
                // Mirrors the enabled state exactly, so disabling the page also clears the flag.
                Sensor.IsOnMotor = IsEnabled;
            }
        }

        /// <summary>
        /// Gets rhe socket
        /// </summary>
        /// <returns>The socket.</returns>
        protected override Socket GetSocket()
        {
            if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry || ConfigModel.AxisControlConfig == AxisControlEnum.Planar)
            {
                // Gantry and planar take the first socket with the Commutation bit; when none has
                // it, the fixed third entry of AllSockets is used.
                return AllSockets.Any(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0) ? 
                    AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0) : AllSockets[2];
            }

            if (ConfigModel.OperationModeConfig == OperationModeEnum.Current)
            {
                // In current mode only a Velocity socket is searched; if none exists, null is
                // returned and the later fallbacks are not tried.
                return AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Velocity) != 0);
            }

            if (ConfigModel.FeedbackConfig == FeedbackEnum.NoFeedback)
            {
                // With no feedback a Velocity socket is preferred, but when none exists the search
                // falls through to Commutation.
                var result = AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Velocity) != 0);
                if (result != null)
                {
                    return result;
                }
            }

            var result1 = AllSockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0);
            if (result1 != null)
            {
                return result1;
            }

            // Last resort is a socket with no control functions at all (exact equality, not a bit
            // test); null if there is none.
            return AllSockets.FirstOrDefault(s => s.ControlFunctions == ControlFunctionEnum.None);
        }

        /// <summary>
        /// Determines whether the motor is rotary.
        /// </summary>
        /// <returns>true, if the motor is not linear.</returns>
        protected override bool GetIsRotary()
        {
            // Rotary unless the configuration is one of the two linear-motor/linear-load variants.
            return ConfigModel.ElectroMechanicalConfig != ElectroMechanicalEnum.LinearMotorLinearLoad && ConfigModel.ElectroMechanicalConfig != ElectroMechanicalEnum.LinearMotorLinearLoadWithGear;
        }

        /// <summary>
        /// Determines whether the property page is enabled.
        /// </summary>
        /// <returns>Whether the property page is enabled.</returns>
        protected override bool GetIsEnabled()
        {
            // Enabled for dual feedback, and for single feedback that is on the motor or has no
            // stated placement; disabled for on-load single feedback and for no feedback.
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
                            return true;

                        case SingleFeedbackEnum.RotaryFeedbackOnLoad:
                        case SingleFeedbackEnum.LinearFeedbackOnLoad:
                            return false;
                    }

                    // Single-feedback values not listed above fall out of the switch and end as
                    // false.
                    break;
                case FeedbackEnum.NoFeedback:
                    return false;
            } 

            return false;
        }
    }
}
