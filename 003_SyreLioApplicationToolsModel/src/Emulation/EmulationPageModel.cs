/*
 * Holds the emulation settings page as properties, each mapped to a drive register. Most setters
 * act only on a real change: they raise OnPropertyChanged for the bound view and its validation,
 * and call OnParameterChanged with the register name and the value to write. EA[3] packs the
 * emulation direction and the servo-on binding into bits, so EA3, EmulationDirection,
 * BindToServoOn and UpdateEA3 share _ea3 and the _loading flag. EA[4] is sent only while a
 * working-mode or wave-type condition holds, and it is resent when that condition starts to hold.
 * Paired limits re-notify each other, and they are re-notified when the wave type or PWM source
 * changes, so their cross-property validation runs again.
 */
namespace SyreLio.ApplicationTools.Model.Emulation
{
    using System.ComponentModel.DataAnnotations;
    using SyreLio.ApplicationTools.Model.Validation;
    using SyreLio.Core.Resources.Properties;
    using SyreLio.Tuner.Model;
    using SyreLio.Tuner.Model.Validation;
    using ToolsResources = SyreLio.ApplicationTools.Model.Properties.Resources;

    /// <summary>
    /// Notification and parameter writing come from ApplicationToolsBaseModel. Each setter passes
    /// its register name as an inline string such as "EA[4]".
    /// </summary>
    public class EmulationPageModel : ApplicationToolsBaseModel
    {
        /// <summary>
        /// True only while the EA3 setter unpacks a register value into EmulationDirection and
        /// BindToServoOn. UpdateEA3 checks it, so those two setters neither rewrite _ea3 bit by bit
        /// nor send EA[3] back during the load.
        /// </summary>
        private bool _loading;

        public const string Sensor_PROP = "Sensor";

        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        #region Public Properties 
        /// <summary>
        /// A plain holder for the owning tool model. Setting it raises no notification and sends no
        /// parameter.
        /// </summary>
        public ParametersToolModelWithPages ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                _toolModel = value;
            }
        }

        /// <summary>
        /// PTP EA[3] register
        /// </summary>
        public int EA3
        {
            get
            {
                return _ea3;
            }
            set
            {
                if (_ea3 != value)
                {
                    // The flag is raised before the derived properties are assigned. Their setters
                    // still raise property notifications for the view, but UpdateEA3 leaves _ea3
                    // alone and sends nothing, because the whole register value is already stored.
                    _loading = true;
                    _ea3 = value;
                    // A set bit 0 gives Inversed and a clear one gives NonInversed, and bit 1 is
                    // the servo-on binding. A derived setter acts only if its value differs, so a
                    // bit that already matches produces no notification.
                    this.EmulationDirection = ModelUtils.GetBit(_ea3, 0) ? EmulationDirection.Inversed : EmulationDirection.NonInversed;
                    this.BindToServoOn = ModelUtils.GetBit(_ea3, 1);
                    _loading = false;
                }
            }
        }

        /// <summary>
        /// A/Q/U EA[0] register
        /// </summary>
        public EmulationWorkingMode WorkingMode
        {
            get
            {
                return _workingMode;
            }
            set
            {
                if (_workingMode != value)
                {
                    _workingMode = value;
                    this.OnPropertyChanged("WorkingMode", true);
                    // Entering FeedbackBuffering resends EA[4] with the stored sensor. The Sensor
                    // setter may have held a change back while neither the mode nor the wave type
                    // allowed sending it.
                    if (_workingMode == EmulationWorkingMode.FeedbackBuffering)
                    {
                        this.OnParameterChanged("EA[4]", _sensor);
                    }
                }
            }
        }

        /// <summary>
        /// PTP EA[4] register
        /// </summary>
        [Range(0, 4, ErrorMessageResourceType = typeof(ToolsResources), ErrorMessageResourceName = "SensorNotExist")]
        public int Sensor
        {
            get
            {
                return _sensor;
            }
            set
            {
                if (_sensor != value)
                {
                    _sensor = value;
                    this.OnPropertyChanged(Sensor_PROP, true);
                    // Only the lower bound is checked here. A negative sensor is stored and
                    // notified, so the Range attribute can flag it, but it is not sent. The upper
                    // bound of 4 is left to validation.
                    if (_sensor >= 0)
                    {
                        // EA[4] is written only when the working mode is FeedbackBuffering or the
                        // wave type is not External. Example: with External and another mode,
                        // setting the sensor to 3 keeps it in _sensor only. It goes out later when
                        // WorkingMode becomes FeedbackBuffering or EmulationWaveType leaves
                        // External.
                        if (WorkingMode == EmulationWorkingMode.FeedbackBuffering || EmulationWaveType != EmulationWaveType.External)
                        {
                            OnParameterChanged("EA[4]", _sensor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PTP EA[8] register
        /// </summary>
        public bool UseEmulationForCapture
        {
            get
            {
                return _useEmulationForCapture;
            }
            set
            {
                if (_useEmulationForCapture != value)
                {
                    _useEmulationForCapture = value;
                    this.OnPropertyChanged("UseEmulationForCapture", true);
                    // The flag goes out as an integer: 1 for true, 0 for false.
                    OnParameterChanged("EA[8]", _useEmulationForCapture ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// PTP EA[1] register        
        /// </summary>
        public EmulationWaveType EmulationWaveType
        {
            get
            {
                return _emulationWaveType;
            }
            set
            {
                if (_emulationWaveType != value)
                {
                    // The previous type is kept because leaving External is what triggers the
                    // EA[4] resend below.
                    var oldWaveType = _emulationWaveType;
                    _emulationWaveType = value;
                    OnPropertyChanged("EmulationWaveType", true);
                    
                    OnParameterChanged("EA[1]", (int)_emulationWaveType);
                    // Once the type has left External, the Sensor setter's condition holds again.
                    // The sensor value held back while External was selected is therefore written
                    // now.
                    if (oldWaveType == EmulationWaveType.External)
                    {
                        OnParameterChanged("EA[4]", Sensor);
                    }

                    // The compare attributes on the duty, velocity and current limits take
                    // EmulationWaveType as an argument. All six limits are notified so their
                    // validation runs again, even though their values did not change.
                    OnPropertyChanged(DutyHighLimit_PROP, true);
                    OnPropertyChanged(DutyLowLimit_PROP, true);
                    OnPropertyChanged(VelocityMin_PROP, true);
                    OnPropertyChanged(VelocityMax_PROP, true);
                    OnPropertyChanged(CurrentMin_PROP, true);
                    OnPropertyChanged(CurrentMax_PROP, true);
                }
            }
        }

        public const string EmulationPulseWidth_PROP = "EmulationPulseWidth";

        [Param("EA[2]")]
        public int EmulationPulseWidth
        {
            get
            {
                return _emulationPulseWidth;
            }
            set
            {
                if (_emulationPulseWidth != value)
                {
                    _emulationPulseWidth = value;
                    this.OnPropertyChanged(EmulationPulseWidth_PROP, true);
                    OnParameterChanged("EA[2]", _emulationPulseWidth);
                }
            }
        }

        public const string GlitchFilter_PROP = "GlitchFilter";

        public const int MIN_GLITCH_FILTER = 120000;

        public const int MAX_GLITCH_FILTER = 75000000;

        /// <summary>
        /// Starts at the lower bound of the ExponentFormatRange attribute, so a new model begins
        /// inside that range.
        /// </summary>
        private int _glitchFilter = MIN_GLITCH_FILTER;

        [Param("CA[50]", ParamName2 = "CA[51]")]
        [ExponentFormatRange(MIN_GLITCH_FILTER, MAX_GLITCH_FILTER)]
        public int GlitchFilter
        {
            get
            {
                return _glitchFilter;
            }
            set
            {
                if (_glitchFilter != value)
                {
                    _glitchFilter = value;
                    // Only the property notification is raised here and OnParameterChanged is not
                    // called. The register names CA[50] and CA[51] appear only in the Param
                    // attribute.
                    this.OnPropertyChanged(GlitchFilter_PROP, true);
                }
            }
        }

        /// <summary>
        /// PTP EA[3] Bit 0 register        
        /// </summary>
        public EmulationDirection EmulationDirection
        {
            get
            {
                return _emulationDirection;
            }
            set
            {
                if (_emulationDirection != value)
                {
                    _emulationDirection = value;
                    this.OnPropertyChanged("EmulationDirection", true);
                    // Touches only bit 0 of EA[3], and only outside an EA3 load; see UpdateEA3.
                    UpdateEA3(0, _emulationDirection == EmulationDirection.Inversed);
                }
            }
        }

        public const string Numerator_PROP = "Numerator";

        /// <summary>
        /// PTP EA[6] register        
        /// </summary>
        [Param("EA[6]")]
        [Range(1d, (double)ulong.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorFrom_DA")]
        public ulong Numerator
        {
            get
            {
                return _numerator;
            }
            set
            {
                if (_numerator != value)
                {
                    // The Range attribute requires at least 1, with the ulong maximum cast to
                    // double as the upper bound. The setter itself stores and sends any value,
                    // including 0, and leaves the bound to validation.
                    _numerator = value;
                    this.OnPropertyChanged(Numerator_PROP, true);
                    OnParameterChanged("EA[6]", _numerator);
                }
            }
        }

        public const string Denominator_PROP = "Denominator";

        /// <summary>
        /// PTP EA[7] register        
        /// </summary>
        [Param("EA[7]")]
        [Range(0, 30, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public int Denominator
        {
            get
            {
                return _denominator;
            }
            set
            {
                if (_denominator != value)
                {
                    // Stored and sent for any value; the 0 to 30 bound is reported only through
                    // validation.
                    _denominator = value;
                    this.OnPropertyChanged(Denominator_PROP, true);
                    OnParameterChanged("EA[7]", _denominator);
                }
            }
        }

        /// <summary>
        /// PTP EA[9] register        
        /// </summary>
        public PWMSource PWMSource
        {
            get
            {
                return _pwmSource;
            }
            set
            {
                if (_pwmSource != value)
                {
                    _pwmSource = value;
                    this.OnPropertyChanged("PWMSource", true);
                    // The PWM source is an argument to the velocity and current compare
                    // attributes, so those four limits are re-notified to rerun their validation.
                    // The duty limits do not depend on it and are left alone.
                    OnParameterChanged("EA[9]", (int)_pwmSource);
                    this.OnPropertyChanged(VelocityMin_PROP, true);
                    this.OnPropertyChanged(VelocityMax_PROP, true);
                    this.OnPropertyChanged(CurrentMin_PROP, true);
                    this.OnPropertyChanged(CurrentMax_PROP, true);
                }
            }
        }

        /// <summary>
        /// PTP EA[10] register        
        /// </summary>
        public PWMPeriod PWMPeriod
        {
            get
            {
                return _pwmPeriod;
            }
            set
            {
                if (_pwmPeriod != value)
                {
                    _pwmPeriod = value;
                    this.OnPropertyChanged("PWMPeriod", true);
                    // The period is sent as its integer enum value and does not trigger
                    // re-validation of any other property.
                    OnParameterChanged("EA[10]", (int)_pwmPeriod);
                }
            }
        }

        /// <summary>
        /// PTP EA[3] Bit 1 register        
        /// </summary>
        public bool BindToServoOn // Emulation PWM ON-OFF input bind to servo-on ? 1:0
        {
            get
            {
                return _bindToServoOn;
            }
            set
            {
                if (_bindToServoOn != value)
                {
                    _bindToServoOn = value;
                    this.OnPropertyChanged("BindToServoOn", true);
                    // Updates bit 1 of EA[3]; skipped during an EA3 load.
                    UpdateEA3(1, _bindToServoOn);
                }
            }
        }

        public const string DutyLowLimit_PROP = "DutyLowLimit";

        /// <summary>
        /// PTP EA[16] register        
        /// </summary>
        [PWMEmulationCompare(CompareOperator.LessThanOrEqualTo, "DutyHighLimit", typeof(ToolsResources), "DutyHighLimitPropertyName", "EmulationWaveType")]
        [Range(0, 100000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public int DutyLowLimit
        {
            get
            {
                return _dutyLowLimit;
            }
            set
            {
                if (_dutyLowLimit != value)
                {
                    _dutyLowLimit = value;
                    // Here the register is sent before the property notifications. Both duty
                    // limits are notified because each one's compare attribute names the other, so
                    // correcting one also clears the error on its partner. Example: low 60000 with
                    // high 50000 flags both; raising high to 70000 re-validates low as well.
                    OnParameterChanged("EA[16]", _dutyLowLimit);
                    this.OnPropertyChanged(DutyLowLimit_PROP, true);
                    this.OnPropertyChanged(DutyHighLimit_PROP, true);
                }
            }
        }

        public const string DutyHighLimit_PROP = "DutyHighLimit";

        /// <summary>
        /// PTP EA[17] register        
        /// </summary>        
        [Range(0, 100000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [PWMEmulationCompare(CompareOperator.graterThanOrEqual, "DutyLowLimit", typeof(ToolsResources), "DutyLowLimitPropertyName", "EmulationWaveType")]        
        public int DutyHighLimit
        {
            get
            {
                return _dutyHighLimit;
            }
            set
            {
                if (_dutyHighLimit != value)
                {
                    _dutyHighLimit = value;
                    // Same pairing as DutyLowLimit, with the high limit required to be at least
                    // the low one.
                    OnParameterChanged("EA[17]", _dutyHighLimit);
                    this.OnPropertyChanged(DutyHighLimit_PROP, true);
                    this.OnPropertyChanged(DutyLowLimit_PROP, true);
                }
            }
        }

        public const string VelocityMin_PROP = "VelocityMin";

        /// <summary>
        /// PTP EA[12] register        
        /// </summary>
        [PWMSourceCompare(CompareOperator.LessThanOrEqualTo, "VelocityMax", typeof(ToolsResources), "VelocityMaxPropertyName", "EmulationWaveType", "PWMSource", true)]
        public int VelocityMin
        {
            get
            {
                return _velocityMin;
            }
            set
            {
                if (_velocityMin != value)
                {
                    _velocityMin = value;
                    // The velocity and current limits follow the same paired pattern as the duty
                    // limits. Their compare attributes also take PWMSource and a final flag, which
                    // is true for velocity and false for current.
                    OnParameterChanged("EA[12]", _velocityMin);
                    this.OnPropertyChanged(VelocityMin_PROP, true);
                    this.OnPropertyChanged(VelocityMax_PROP, true);
                }
            }
        }

        public const string VelocityMax_PROP = "VelocityMax";

        /// <summary>
        /// PTP EA[13] register        
        /// </summary>
        [PWMSourceCompare(CompareOperator.graterThanOrEqual, "VelocityMin", typeof(ToolsResources), "VelocityMinPropertyName", "EmulationWaveType", "PWMSource", true)]
        public int VelocityMax
        {
            get
            {
                return _velocityMax;
            }
            set
            {
                if (_velocityMax != value)
                {
                    _velocityMax = value;
                    // Notifies VelocityMin too, because its compare attribute checks it against
                    // this maximum.
                    OnParameterChanged("EA[13]", _velocityMax);
                    this.OnPropertyChanged(VelocityMax_PROP, true);
                    this.OnPropertyChanged(VelocityMin_PROP, true);
                }
            }
        }

        public const string CurrentMin_PROP = "CurrentMin";

        /// <summary>
        /// PTP EA[14] register        
        /// </summary>
        [PWMSourceCompare(CompareOperator.LessThanOrEqualTo, "CurrentMax", typeof(ToolsResources), "CurrentMaxPropertyName", "EmulationWaveType", "PWMSource", false)]
        public int CurrentMin
        {
            get
            {
                return _currentMin;
            }
            set
            {
                if (_currentMin != value)
                {
                    _currentMin = value;
                    // Notifies CurrentMax too, because it must stay at or above this minimum for
                    // validation to pass.
                    OnParameterChanged("EA[14]", _currentMin);
                    this.OnPropertyChanged(CurrentMin_PROP, true);
                    this.OnPropertyChanged(CurrentMax_PROP, true);
                }
            }
        }

        public const string CurrentMax_PROP = "CurrentMax";

        /// <summary>
        /// PTP EA[15] register        
        /// </summary>
        [PWMSourceCompare(CompareOperator.graterThanOrEqual, "CurrentMin", typeof(ToolsResources), "CurrentMinPropertyName", "EmulationWaveType", "PWMSource", false)]
        public int CurrentMax
        {
            get
            {
                return _currentMax;
            }
            set
            {
                if (_currentMax != value)
                {
                    _currentMax = value;
                    // Notifies CurrentMin too, because it must stay at or below this maximum for
                    // validation to pass.
                    OnParameterChanged("EA[15]", _currentMax);
                    this.OnPropertyChanged(CurrentMax_PROP, true);
                    this.OnPropertyChanged(CurrentMin_PROP, true);
                }
            }
        }
        #endregion

        #region Private Members
        private ParametersToolModelWithPages _toolModel;
        /// <summary>
        /// The packed EA[3] value. The EA3 setter writes it whole, and UpdateEA3 changes it one bit
        /// at a time.
        /// </summary>
        private int _ea3;
        private EmulationWorkingMode _workingMode;
        private int _sensor;
        private bool _useEmulationForCapture;
        private EmulationWaveType _emulationWaveType;
        private int _emulationPulseWidth;
        private EmulationDirection _emulationDirection;
        private ulong _numerator;
        private int _denominator;
        private PWMSource _pwmSource;
        private PWMPeriod _pwmPeriod;
        private bool _bindToServoOn;
        private int _dutyLowLimit;
        private int _dutyHighLimit;
        private int _velocityMin;
        private int _velocityMax;
        private int _currentMin;
        private int _currentMax;
                
        /// <summary>
        /// Applies one bit change to _ea3 and sends the whole register under EA[3], so the other
        /// bit keeps its value. The bit numbers match those the EA3 setter reads: 0 for direction,
        /// 1 for servo-on binding. While _loading is set it does nothing, because _ea3 already
        /// holds the loaded value.
        /// </summary>
        private void UpdateEA3(int bitNum, bool value)
        {
            if (!_loading)
            {
                if (value)
                {
                    ModelUtils.SetBit(ref _ea3, bitNum);
                }
                else
                {
                    ModelUtils.ClearBit(ref _ea3, bitNum);
                }

                OnParameterChanged("EA[3]", _ea3);
            } 
        }
        #endregion
    }
}
