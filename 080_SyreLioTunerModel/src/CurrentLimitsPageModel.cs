/*
 * Holds a tuner page's current limits, control limits, torque limits and feed-forward gains, each
 * checked by data-annotation range attributes. Every setter does nothing when the value is
 * unchanged. Otherwise it stores the value, raises PropertyChanged for itself and for any
 * properties that depend on it, and, for properties tagged with Param, raises ParameterChanged
 * with that drive parameter name. The drive and motor current properties are linked: changing
 * MaxCurrent or a motor current re-announces the matching drive current, and changing a drive
 * current re-announces the torque properties whose DynamicRange names it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.WPF;
using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.Validation;
using SyreLio.Core.Resources.Properties;


namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// Validation state and the OnPropertyChanged(name, bool) overload come from
    /// ValidationViewModelBase, so the notifications below feed whatever re-checking that base
    /// performs.
    /// </summary>
    public class CurrentLimitsPageModel : ValidationViewModelBase
    {
        /// <summary>
        /// These constants are property names given to OnPropertyChanged, so each must match its
        /// property name exactly. The _PARAM ones are property names as well, not drive parameter
        /// strings such as "HT[1]".
        /// </summary>
        public const string PeakCurrentDrive_PROP = "PeakCurrentDrive";
        public const string ContinuousCurrentDrive_PROP = "ContinuousCurrentDrive";
        public const string PeakCurrentDuration_PROP = "PeakCurrentDuration";
        public const string PWMLimit_PROP = "PWMLimit";
        public const string IntegralLimit_PROP = "IntegralLimit";
        public const string MaxYawCurrent_PROP = "MaxYawCurrent";
        public const string HoldingTorqueInStandStill_PARAM = "HoldingTorqueInStandStill";
        public const string TorqueWhileInConstantSpeed_PARAM = "TorqueWhileInConstantSpeed";
        public const string TorqueWhileAccelerating_PARAM = "TorqueWhileAccelerating";
        public const string AccelerationCurrentFeedForward_PARAM = "AccelerationCurrentFeedForward";
        public const string VelocityCurrentFeedForward_PARAM = "VelocityCurrentFeedForward";

        /// <summary>
        /// Resource key shared by every Range attribute below for its error text; the HT properties
        /// use their own keys instead.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";
        /// <summary>
        /// Handlers receive the drive parameter string and the new value boxed as object, which is
        /// a float or an int depending on the property.
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// Used only by the ToolModel property in this class.
        /// </summary>
        protected TunerToolModel _toolModel;
        /// <summary>
        /// MaxCurrent and MaxVoltage have no Param attribute, so changing them never raises
        /// ParameterChanged.
        /// </summary>
        private float _maxCurrent;
        private float _maxVoltage;

        /// <summary>
        /// All values start at 0, below the Range minimum of PeakCurrentDuration (0.1), PWMLimit
        /// (1) and IntegralLimit (1), so those fail their range check until a value is assigned.
        /// </summary>
        private float _peakCurrentDrive = 0;
        private float _peakCurrentMotor = 0;
        private float _continuousCurrentDrive = 0;
        private float _continuousCurrentMotor = 0;
        private float _peakCurrentDuration = 0;
        private int _pwmLimit = 0;
        private int _integralLimit = 0;
        private int _maxYawCurrent = 0;
        private float _holdingTorqueInStandStill = 0;
        private float _torqueWhileInConstantSpeed = 0;
        private float _torqueWhileAccelerating = 0;
        private float _accelerationCurrentFeedForward = 0;
        private float _velocityCurrentFeedForward = 0;


        /// <summary>
        /// Gets the tool mode;
        /// </summary>
        public virtual TunerToolModel ToolModel
        {
            get { return _toolModel; }
            set { _toolModel = value; }

        }

        /// <summary>
        /// A new MaxCurrent re-announces both drive current properties, so anything bound to them,
        /// including their range attributes, is evaluated again.
        /// </summary>
        public float MaxCurrent
        {
            get { return _maxCurrent; }
            set
            {
                // The comparison is exact on floats: assigning the same value raises no events,
                // while a value that differs only by rounding raises all three notifications.
                if (_maxCurrent != value)
                {
                    _maxCurrent = value;
                    OnPropertyChanged("MaxCurrent", true);
                    OnPropertyChanged(ContinuousCurrentDrive_PROP, true);
                    OnPropertyChanged(PeakCurrentDrive_PROP, true);
                }
            }
        }

        public float MaxVoltage
        {
            get { return _maxVoltage; }
            set
            {
                if (_maxVoltage != value)
                {
                    _maxVoltage = value;
                    OnPropertyChanged("MaxVoltage", true);
                }
            }
        }

        /// <summary>
        /// The value is sent as drive parameter PL[1], matching the Param attribute.
        /// </summary>
        [PeakCurrentRange]
        [Param("PL[1]")]
        public float PeakCurrentDrive
        {
            get { return _peakCurrentDrive; }
            set
            {
                if (_peakCurrentDrive != value)
                {
                    _peakCurrentDrive = value;
                    // ParameterChanged fires before the property notifications, so a parameter
                    // listener sees the new value before bound views refresh.
                    // TorqueWhileAccelerating is re-announced because its DynamicRange refers to
                    // PeakCurrentDrive.
                    OnParameterChanged("PL[1]", _peakCurrentDrive);
                    OnPropertyChanged(PeakCurrentDrive_PROP, true);
                    OnPropertyChanged(ContinuousCurrentDrive_PROP, true);
                    OnPropertyChanged(TorqueWhileAccelerating_PARAM, true);
                }
            }
        }
        /// <summary>
        /// The motor currents have no Param attribute and never raise ParameterChanged; changing
        /// one only re-announces the matching drive current.
        /// </summary>
        public float PeakCurrentMotor
        {
            get { return _peakCurrentMotor; }
            set
            {
                if (_peakCurrentMotor != value)
                {
                    _peakCurrentMotor = value;
                    OnPropertyChanged("PeakCurrentMotor", true);
                    OnPropertyChanged(PeakCurrentDrive_PROP, true);
                }
            }
        }
        [ContinuousCurrentRange]
        [Param("CL[1]")]
        public float ContinuousCurrentDrive
        {
            get { return _continuousCurrentDrive; }
            set
            {
                if (_continuousCurrentDrive != value)
                {
                    _continuousCurrentDrive = value;
                    // HoldingTorqueInStandStill and TorqueWhileInConstantSpeed are re-announced
                    // because both name ContinuousCurrentDrive in their DynamicRange attributes.
                    OnParameterChanged("CL[1]", _continuousCurrentDrive);
                    OnPropertyChanged(ContinuousCurrentDrive_PROP, true);
                    OnPropertyChanged(PeakCurrentDrive_PROP, true);
                    OnPropertyChanged(HoldingTorqueInStandStill_PARAM, true);
                    OnPropertyChanged(TorqueWhileInConstantSpeed_PARAM, true);
                }
            }
        }

        public float ContinuousCurrentMotor
        {
            get { return _continuousCurrentMotor; }
            set
            {
                if (_continuousCurrentMotor != value)
                {
                    _continuousCurrentMotor = value;
                    OnPropertyChanged("ContinuousCurrentMotor", true);
                    OnPropertyChanged(ContinuousCurrentDrive_PROP, true);
                }
            }
        }

        /// <summary>
        /// Accepts 0.1 to 30 inclusive, and the value is sent as PL[2].
        /// </summary>
        [Range(0.1, 30.0, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("PL[2]")]
        public float PeakCurrentDuration
        {
            get { return _peakCurrentDuration; }
            set
            {
                if (_peakCurrentDuration != value)
                {
                    _peakCurrentDuration = value;
                    // In this setter and the PWM, integral, yaw and feed-forward setters, the
                    // property notification comes before ParameterChanged, the reverse of the
                    // drive current and torque setters.
                    OnPropertyChanged(PeakCurrentDuration_PROP, true);
                    OnParameterChanged("PL[2]", _peakCurrentDuration);
                }
            }
        }

        /// <summary>
        /// Integer limit from 1 to 100, sent as US[1]; IntegralLimit below has the same range and
        /// goes to US[2].
        /// </summary>
        [Param("US[1]")]
        [Range(1, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int PWMLimit
        {
            get { return _pwmLimit; }
            set
            {
                if (_pwmLimit != value)
                {
                    _pwmLimit = value;
                    OnPropertyChanged(PWMLimit_PROP, true);
                    OnParameterChanged("US[1]", _pwmLimit);
                }
            }
        }

        [Param("US[2]")]
        [Range(1, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int IntegralLimit
        {
            get { return _integralLimit; }
            set
            {
                if (_integralLimit != value)
                {
                    _integralLimit = value;
                    OnPropertyChanged(IntegralLimit_PROP, true);
                    OnParameterChanged("US[2]", _integralLimit);
                }
            }
        }

        /// <summary>
        /// Unlike the PWM and integral limits, 0 is allowed here; the value goes to US[4].
        /// </summary>
        [Range(0, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("US[4]")]
        public int MaxYawCurrent
        {
            get { return _maxYawCurrent; }
            set
            {
                if (_maxYawCurrent != value)
                {
                    _maxYawCurrent = value;
                    OnPropertyChanged(MaxYawCurrent_PROP, true);
                    OnParameterChanged("US[4]", _maxYawCurrent);

                }
            }
        }

        /// <summary>
        /// The DynamicRange attribute takes 0 and the property name ContinuousCurrentDrive, and it
        /// reports errors through its own resource key rather than the shared range message.
        /// </summary>
        [Param("HT[1]")]
        [DynamicRange(0d, "ContinuousCurrentDrive", CustomErrorMessageSet = true, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "HoldingTorqueInStandStillErrorMessage")]
        public float HoldingTorqueInStandStill
        {
            get { return _holdingTorqueInStandStill; }
            set
            {
                if (_holdingTorqueInStandStill != value)
                {
                    // Only this property is re-announced; nothing else depends on the torque
                    // values.
                    _holdingTorqueInStandStill = value;
                    OnParameterChanged("HT[1]", _holdingTorqueInStandStill);
                    OnPropertyChanged(HoldingTorqueInStandStill_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Bounded in the same way as HoldingTorqueInStandStill, through ContinuousCurrentDrive,
        /// and sent as HT[2].
        /// </summary>
        [Param("HT[2]")]
        [DynamicRange(0d, "ContinuousCurrentDrive", CustomErrorMessageSet = true, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "TorqueWhileInConstantSpeedErrorMessage")]
        public float TorqueWhileInConstantSpeed
        {
            get { return _torqueWhileInConstantSpeed; }
            set
            {
                if (_torqueWhileInConstantSpeed != value)
                {
                    _torqueWhileInConstantSpeed = value;
                    OnParameterChanged("HT[2]", _torqueWhileInConstantSpeed);
                    OnPropertyChanged(TorqueWhileInConstantSpeed_PARAM, true);
                }
            }
        }

        /// <summary>
        /// The only torque property tied to PeakCurrentDrive rather than ContinuousCurrentDrive,
        /// which is why PeakCurrentDrive's setter re-announces it.
        /// </summary>
        [Param("HT[3]")]
        [DynamicRange(0d, "PeakCurrentDrive", CustomErrorMessageSet = true, ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "TorqueWhileAcceleratingErrorMessage")]
        public float TorqueWhileAccelerating
        {
            get { return _torqueWhileAccelerating; }
            set
            {
                if (_torqueWhileAccelerating != value)
                {
                    _torqueWhileAccelerating = value;
                    OnParameterChanged("HT[3]", _torqueWhileAccelerating);
                    OnPropertyChanged(TorqueWhileAccelerating_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Accepts 0 to 2000, ten times the upper limit of VelocityCurrentFeedForward, and the
        /// value is sent as FF[1].
        /// </summary>
        [Range(0, 2000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("FF[1]")]
        public float AccelerationCurrentFeedForward
        {
            get { return _accelerationCurrentFeedForward; }
            set
            {
                if (_accelerationCurrentFeedForward != value)
                {
                    _accelerationCurrentFeedForward = value;
                    OnPropertyChanged(AccelerationCurrentFeedForward_PARAM, true);
                    OnParameterChanged("FF[1]", _accelerationCurrentFeedForward);
                }
            }
        }

        /// <summary>
        /// Accepts 0 to 200, and the value is sent as FF[5].
        /// </summary>
        [Range(0, 200, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("FF[5]")]
        public float VelocityCurrentFeedForward
        {
            get { return _velocityCurrentFeedForward; }
            set
            {
                if (_velocityCurrentFeedForward != value)
                {
                    _velocityCurrentFeedForward = value;
                    OnPropertyChanged(VelocityCurrentFeedForward_PARAM, true);
                    OnParameterChanged("FF[5]", _velocityCurrentFeedForward);
                }
            }
        }

        /// <summary>
        /// When no handler is attached the change is not forwarded anywhere. The value arrives
        /// already converted to object by the caller.
        /// </summary>
        private void OnParameterChanged(string paramName, object value)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(paramName, value);
            }
        }
    }
}
