using System;
using SyreLio.Core.Base;
using SyreLio.GmasConfigurator.Model;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// Represents Limits And Protections page in GmasConfigurator tool
    /// </summary>
    public class LimitsAndProtectionsPageModel : GmasConfiguratorPageModel
    {
        #region Constructor
        /// <summary>
        /// Constructor of LimitsAndProtectionsPageModel class
        /// </summary>
        public LimitsAndProtectionsPageModel()
        {
            // The ID tells this page apart from the other pages of the tool.
            this.ID = GmasConfiguratorPageModelID.LimitsAndProtections;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Most editable values here come as a group of four properties: the value, its lower and
        /// upper range bounds, and a background color string. Only the value setter reports a
        /// controller parameter through OnParameterChanged.
        /// </summary>
        private double _maxVelocity;
        /// <summary>
        /// Gets or sets max axis velocity
        /// </summary>
        public double MaxVelocity
        {
            get { return _maxVelocity; }
            // This setter has no equality check. Every assignment raises PropertyChanged and
            // OnParameterChanged, even when the value is the same.
            set
            {
                _maxVelocity = value;
                // The string passed to OnPropertyChanged must equal the property name, or bindings
                // to this property will not refresh.
                this.OnPropertyChanged("MaxVelocity");
                // The first argument names the controller parameter this property maps to. The
                // value is sent after the field is stored, so listeners see the new value.
                this.OnParameterChanged("MAX_VEL", _maxVelocity);
            }
        }

        /// <summary>
        /// This is the bound lower limit for MaxVelocity. Nothing in this class clamps MaxVelocity
        /// to it.
        /// </summary>
        private double _maxVelocityMinValue;
        /// <summary>
        /// Gets or sets minimal value for max axis velocity parameter
        /// </summary>
        public double MaxVelocityMinValue
        {
            get { return _maxVelocityMinValue; }
            set
            {
                _maxVelocityMinValue = value;
                this.OnPropertyChanged("MaxVelocityMinValue");
            }
        }

        private double _maxVelocityMaxValue;
        /// <summary>
        /// Gets or sets maximal value for max axis velocity parameter
        /// </summary>
        public double MaxVelocityMaxValue
        {
            get { return _maxVelocityMaxValue; }
            set
            {
                _maxVelocityMaxValue = value;
                this.OnPropertyChanged("MaxVelocityMaxValue");
            }
        }

        /// <summary>
        /// The color is kept as a string so the view can bind it directly. It is set from outside,
        /// typically to show validation.
        /// </summary>
        private string _maxVelocityBackground;
        /// <summary>
        /// Gets or sets background color for MaxVelocity control
        /// </summary>
        public string MaxVelocityBackground
        {
            get { return _maxVelocityBackground; }
            set
            {
                _maxVelocityBackground = value;
                this.OnPropertyChanged("MaxVelocityBackground");
            }
        }

        /// <summary>
        /// This has the same value, range and background pattern as MaxVelocity, mapped to the
        /// MAX_AC parameter.
        /// </summary>
        private double _maxAC;
        /// <summary>
        /// Gets or sets max axis acceleration
        /// </summary>
        public double MaxAC
        {
            get { return _maxAC; }
            set
            {
                _maxAC = value;
                this.OnPropertyChanged("MaxAC");
                this.OnParameterChanged("MAX_AC", _maxAC);
            }
        }

        private double _maxACMinValue;
        /// <summary>
        /// Gets or sets minimal value for max axis acceleration parameter
        /// </summary>
        public double MaxACMinValue
        {
            get { return _maxACMinValue; }
            set
            {
                _maxACMinValue = value;
                this.OnPropertyChanged("MaxACMinValue");
            }
        }

        private double _maxACMaxValue;
        /// <summary>
        /// Gets or sets maximal value for max axis acceleration parameter
        /// </summary>
        public double MaxACMaxValue
        {
            get { return _maxACMaxValue; }
            set
            {
                _maxACMaxValue = value;
                this.OnPropertyChanged("MaxACMaxValue");
            }
        }

        private string _maxACBackground;
        /// <summary>
        /// Gets or sets background color for MaxAC control
        /// </summary>
        public string MaxACBackground
        {
            get { return _maxACBackground; }
            set
            {
                _maxACBackground = value;
                this.OnPropertyChanged("MaxACBackground");
            }
        }

        /// <summary>
        /// The property name matches the parameter name MAX_DC. Both the PropertyChanged name and
        /// the OnParameterChanged key must be kept in step if it is renamed.
        /// </summary>
        private double _maxDC;
        /// <summary>
        /// Gets or sets max axis deceleration
        /// </summary>
        public double MAX_DC
        {
            get { return _maxDC; }
            set
            {
                _maxDC = value;
                this.OnPropertyChanged("MAX_DC");
                this.OnParameterChanged("MAX_DC", _maxDC);
            }
        }

        private double _mAxDCMinValue;
        /// <summary>
        /// Gets or sets minimal value for max axis deceleration parameter
        /// </summary>
        public double MAX_DCMinValue
        {
            get { return _mAxDCMinValue; }
            set
            {
                _mAxDCMinValue = value;
                this.OnPropertyChanged("MAX_DCMinValue");
            }
        }

        private double _mAX_DCMaxValue;
        /// <summary>
        /// Gets or sets maximal value for max axis deceleration parameter
        /// </summary>
        public double MAX_DCMaxValue
        {
            get { return _mAX_DCMaxValue; }
            set
            {
                _mAX_DCMaxValue = value;
                this.OnPropertyChanged("MAX_DCMaxValue");
            }
        }

        private string _maxDCBackground;
        /// <summary>
        /// Gets or sets background color for MAX_DC control
        /// </summary>
        public string MAX_DCBackground
        {
            get { return _maxDCBackground; }
            set
            {
                _maxDCBackground = value;
                this.OnPropertyChanged("MAX_DCBackground");
            }
        }

        /// <summary>
        /// The property and parameter are both named MAX_JERK. Renaming the property means updating
        /// the PropertyChanged string too.
        /// </summary>
        private double _maxJERK;
        /// <summary>
        /// Gets or sets max axis jerk
        /// </summary>
        public double MAX_JERK
        {
            get { return _maxJERK; }
            set
            {
                _maxJERK = value;
                this.OnPropertyChanged("MAX_JERK");
                this.OnParameterChanged("MAX_JERK", _maxJERK);
            }
        }

        private double _mAX_JERKMinValue;
        /// <summary>
        /// Gets or sets minimal value for max axis jerk parameter
        /// </summary>
        public double MAX_JERKMinValue
        {
            get { return _mAX_JERKMinValue; }
            set
            {
                _mAX_JERKMinValue = value;
                this.OnPropertyChanged("MAX_JERKMinValue");
            }
        }

        private double _mAX_JERKMaxValue;
        /// <summary>
        /// Gets or sets maximal value for max axis jerk parameter
        /// </summary>
        public double MAX_JERKMaxValue
        {
            get { return _mAX_JERKMaxValue; }
            set
            {
                _mAX_JERKMaxValue = value;
                this.OnPropertyChanged("MAX_JERKMaxValue");
            }
        }

        private string _mAX_JERKBackground;
        /// <summary>
        /// Gets or sets background color for MAX_JERK control
        /// </summary>
        public string MAX_JERKBackground
        {
            get { return _mAX_JERKBackground; }
            set
            {
                _mAX_JERKBackground = value;
                this.OnPropertyChanged("MAX_JERKBackground");
            }
        }

        /// <summary>
        /// This is the first of the emergency and error stop values. Unlike the max values above,
        /// their setters ignore changes within Epsilon.
        /// </summary>
        private double _limitDeceleration;
        /// <summary>
        /// Gets or sets the Emergency Deceleration
        /// </summary>
        public double LimitDeceleration
        {
            get { return _limitDeceleration; }
            set
            {
                // If the difference is no larger than Epsilon, the stored value stays as it was
                // and neither event is raised. This keeps a rebind of an equal double from being
                // reported as a parameter edit.
                if (Math.Abs(_limitDeceleration - value) > Epsilon)
                {
                    _limitDeceleration = value;
                    this.OnPropertyChanged("LimitDeceleration");
                    this.OnParameterChanged("LIMIT_STOP_DECELERATION", _limitDeceleration);
                }
            }
        }

        private double _limitDecelerationMinValue;
        /// <summary>
        /// Gets or sets minimal value for Emergency Deceleration parameter
        /// </summary>
        public double LimitDecelerationMinValue
        {
            get { return _limitDecelerationMinValue; }
            set
            {
                _limitDecelerationMinValue = value;
                this.OnPropertyChanged("LimitDecelerationMinValue");
            }
        }

        private double _limitDecelerationMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Emergency Deceleration parameter
        /// </summary>
        public double LimitDecelerationMaxValue
        {
            get { return _limitDecelerationMaxValue; }
            set
            {
                _limitDecelerationMaxValue = value;
                this.OnPropertyChanged("LimitDecelerationMaxValue");
            }
        }

        private string _limitDecelerationBackground;
        /// <summary>
        /// Gets or sets background color for Emergency Deceleration control
        /// </summary>
        public string LimitDecelerationBackground
        {
            get { return _limitDecelerationBackground; }
            set
            {
                _limitDecelerationBackground = value;
                this.OnPropertyChanged("LimitDecelerationBackground");
            }
        }


        /// <summary>
        /// This jerk applies to the limit stop profile and maps to LIMIT_STOP_JERK.
        /// </summary>
        private double _limitJerk;
        /// <summary>
        /// Gets or sets the Emergency deceleration profile jerk
        /// </summary>
        public double LimitJerk
        {
            get { return _limitJerk; }
            set
            {
                // A difference no larger than Epsilon is treated as no change, so no events are
                // raised.
                if (Math.Abs(_limitJerk - value) > Epsilon)
                {
                    _limitJerk = value;
                    this.OnPropertyChanged("LimitJerk");
                    this.OnParameterChanged("LIMIT_STOP_JERK", _limitJerk);
                }
            }
        }

        private double _limitJerkMinValue;
        /// <summary>
        /// Gets or sets minimal value for Emergency deceleration profile jerk parameter
        /// </summary>
        public double LimitJerkMinValue
        {
            get { return _limitJerkMinValue; }
            set
            {
                _limitJerkMinValue = value;
                this.OnPropertyChanged("LimitJerkMinValue");
            }
        }

        private double _limitJerkMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Emergency deceleration profile jerk parameter
        /// </summary>
        public double LimitJerkMaxValue
        {
            get { return _limitJerkMaxValue; }
            set
            {
                _limitJerkMaxValue = value;
                this.OnPropertyChanged("LimitJerkMaxValue");
            }
        }

        private string _limitJerkBackground;
        /// <summary>
        /// Gets or sets background color for Emergency deceleration profile jerk control
        /// </summary>
        public string LimitJerkBackground
        {
            get { return _limitJerkBackground; }
            set
            {
                _limitJerkBackground = value;
                this.OnPropertyChanged("LimitJerkBackground");
            }
        }

        /// <summary>
        /// The value is stored and sent as given. Nothing in this class scales it against MAX_DC.
        /// </summary>
        private double _errorStopDeceleration;
        /// <summary>
        /// Gets or sets factor of maximal deceleration that used in  Error Stop Deceleration setting
        /// </summary>
        public double ErrorStopDeceleration
        {
            get { return _errorStopDeceleration; }
            set
            {
                // A difference no larger than Epsilon is treated as no change. The stored value
                // and the controller parameter stay as they were.
                if (Math.Abs(_errorStopDeceleration - value) > Epsilon)
                {
                    _errorStopDeceleration = value;
                    this.OnPropertyChanged("ErrorStopDeceleration");
                    this.OnParameterChanged("ERROR_STOP_DECELERATION", _errorStopDeceleration);
                }
            }
        }

        private double _errorStopDecelerationMinValue;
        /// <summary>
        /// Gets or sets minimal value for Error Stop Deceleration parameter
        /// </summary>
        public double ErrorStopDecelerationMinValue
        {
            get { return _errorStopDecelerationMinValue; }
            set
            {
                _errorStopDecelerationMinValue = value;
                this.OnPropertyChanged("ErrorStopDecelerationMinValue");
            }
        }

        private double _errorStopDecelerationMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Error Stop Deceleration parameter
        /// </summary>
        public double ErrorStopDecelerationMaxValue
        {
            get { return _errorStopDecelerationMaxValue; }
            set
            {
                _errorStopDecelerationMaxValue = value;
                this.OnPropertyChanged("ErrorStopDecelerationMaxValue");
            }
        }

        private string _errorStopDecelerationBackground;
        /// <summary>
        /// Gets or sets background color for Error Stop Deceleration control
        /// </summary>
        public string ErrorStopDecelerationBackground
        {
            get { return _errorStopDecelerationBackground; }
            set
            {
                _errorStopDecelerationBackground = value;
                this.OnPropertyChanged("ErrorStopDecelerationBackground");
            }
        }

        /// <summary>
        /// This flag is set from outside and is only stored and announced here. It is not derived
        /// from the value or its range.
        /// </summary>
        private bool _errorStopDecelerationIsValid;
        /// <summary>
        /// Gets or sets a value indicating whether error stop deceleration value is valid
        /// </summary>
        public bool ErrorStopDecelerationIsValid
        {
            get { return _errorStopDecelerationIsValid; }
            set
            {
                _errorStopDecelerationIsValid = value;
                this.OnPropertyChanged("ErrorStopDecelerationIsValid");
            }
        }

        private double _errorStopJerk;
        /// <summary>
        /// Gets or sets jerk of Error deceleration profile
        /// </summary>
        public double ErrorStopJerk
        {
            get { return _errorStopJerk; }
            set
            {
                // A difference no larger than Epsilon is treated as no change, so neither event is
                // raised.
                if (Math.Abs(_errorStopJerk - value) > Epsilon)
                {
                    _errorStopJerk = value;
                    this.OnPropertyChanged("ErrorStopJerk");
                    this.OnParameterChanged("ERROR_STOP_JERK", _errorStopJerk);
                }
            }
        }

        private double _errorStopJerkMinValue;
        /// <summary>
        /// Gets or sets minimal value for Error deceleration profile jerk parameter
        /// </summary>
        public double ErrorStopJerkMinValue
        {
            get { return _errorStopJerkMinValue; }
            set
            {
                _errorStopJerkMinValue = value;
                this.OnPropertyChanged("ErrorStopJerkMinValue");
            }
        }

        private double _errorStopJerkMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Error deceleration profile jerk parameter
        /// </summary>
        public double ErrorStopJerkMaxValue
        {
            get { return _errorStopJerkMaxValue; }
            set
            {
                _errorStopJerkMaxValue = value;
                this.OnPropertyChanged("ErrorStopJerkMaxValue");
            }
        }

        private string _errorStopJerkBackground;
        /// <summary>
        /// Gets or sets background color for Error deceleration profile jerk control
        /// </summary>
        public string ErrorStopJerkBackground
        {
            get { return _errorStopJerkBackground; }
            set
            {
                _errorStopJerkBackground = value;
                this.OnPropertyChanged("ErrorStopJerkBackground");
            }
        }

        /// <summary>
        /// This flag is set from outside, and setting it does not change ErrorStopJerk.
        /// </summary>
        private bool _errorStopJerkIsValid;
        /// <summary>
        /// Gets or sets a value indicating whether Error deceleration profile jerk value is valid
        /// </summary>
        public bool ErrorStopJerkIsValid
        {
            get { return _errorStopJerkIsValid; }
            set
            {
                _errorStopJerkIsValid = value;
                this.OnPropertyChanged("ErrorStopJerkIsValid");
            }
        }

        /// <summary>
        /// The value is an int in milliseconds, as the MOTOR_ON_CMD_MAX_TIMEOUT_MS parameter name
        /// states. Its range bounds are double for binding with the other ranges.
        /// </summary>
        private int _motorOnTimeout;
        /// <summary>
        /// Gets or sets time that controller will wait to get Drive:MOTON command to SELECTED target
        /// </summary>
        public int MotorOnTimeout
        {
            get { return _motorOnTimeout; }
            set
            {
                // Because this is an exact int comparison, assigning the same value raises
                // nothing.
                if (_motorOnTimeout != value)
                {
                    _motorOnTimeout = value;
                    this.OnPropertyChanged("MotorOnTimeout");
                    this.OnParameterChanged("MOTOR_ON_CMD_MAX_TIMEOUT_MS", _motorOnTimeout);
                }
            }
        }

        /// <summary>
        /// The field name is spelled with a double t. The public name MotorOnTimeoutMaxValue is
        /// what bindings use.
        /// </summary>
        private double _motorOnTimeouttMaxValue;
        /// <summary>
        /// Gets or sets maximal value for motor on timeout parameter
        /// </summary>
        public double MotorOnTimeoutMaxValue
        {
            get { return _motorOnTimeouttMaxValue; }
            set
            {
                _motorOnTimeouttMaxValue = value;
                this.OnPropertyChanged("MotorOnTimeoutMaxValue");
            }
        }

        private double _motorOnTimeoutMinValue;
        /// <summary>
        /// Gets or sets minimal value for motor on timeout parameter
        /// </summary>
        public double MotorOnTimeoutMinValue
        {
            get { return _motorOnTimeoutMinValue; }
            set
            {
                _motorOnTimeoutMinValue = value;
                this.OnPropertyChanged("MotorOnTimeoutMinValue");
            }
        }

        private string _motorOnTimeoutBackground;
        /// <summary>
        /// Gets or sets background color for MotorOnTimeout control
        /// </summary>
        public string MotorOnTimeoutBackground
        {
            get { return _motorOnTimeoutBackground; }
            set
            {
                _motorOnTimeoutBackground = value;
                this.OnPropertyChanged("MotorOnTimeoutBackground");
            }
        }

        /// <summary>
        /// This is an int, unlike the other limits, so fractional input is lost before it reaches
        /// the parameter.
        /// </summary>
        private int _maxCurrent;
        /// <summary>
        /// Get or set max current for current safety mechanism
        /// </summary>
        public int MaxCurrent
        {
            get { return _maxCurrent; }
            set
            {
                // Because this is an exact int comparison, repeating the current value does not
                // resend MAX_CURRENT_PARAM.
                if (_maxCurrent != value)
                {
                    _maxCurrent = value;
                    this.OnPropertyChanged("MaxCurrent");
                    this.OnParameterChanged("MAX_CURRENT_PARAM", _maxCurrent);
                }
            }
        }

        private double _maxCurrentMinValue;
        /// <summary>
        /// Gets or sets minimal value for max current parameter
        /// </summary>
        public double MaxCurrentMinValue
        {
            get { return _maxCurrentMinValue; }
            set
            {
                _maxCurrentMinValue = value;
                this.OnPropertyChanged("MaxCurrentMinValue");
            }
        }

        private double _maxCurrentMaxValue;
        /// <summary>
        /// Gets or sets maximal value for max current parameter
        /// </summary>
        public double MaxCurrentMaxValue
        {
            get { return _maxCurrentMaxValue; }
            set
            {
                _maxCurrentMaxValue = value;
                this.OnPropertyChanged("MaxCurrentMaxValue");
            }
        }

        private string _maxCurrentBackground;
        /// <summary>
        /// Gets or sets background color for MaxCurrent control
        /// </summary>
        public string MaxCurrentBackground
        {
            get { return _maxCurrentBackground; }
            set
            {
                _maxCurrentBackground = value;
                this.OnPropertyChanged("MaxCurrentBackground");
            }
        }

        /// <summary>
        /// This group maps to the torque-related parameters MAX_DESIRED_TORQUE_PARAM,
        /// MAX_TORQUE_VELOCITY_PARAM and MAX_TORQUE_ACCELERATION_PARAM. These setters have no
        /// equality check.
        /// </summary>
        private double _cTorqueMaxTorque;
        /// <summary>
        /// Get or set Cartesian's Torque  speed safety mechanism
        /// </summary>
        public double CTorqueMaxTorque
        {
            get { return _cTorqueMaxTorque; }
            set
            {
                // Every assignment is sent, including one that repeats the current value.
                _cTorqueMaxTorque = value;
                this.OnPropertyChanged("CTorqueMaxTorque");
                this.OnParameterChanged("MAX_DESIRED_TORQUE_PARAM", _cTorqueMaxTorque);
            }
        }

        private double _cTorqueMaxTorqueMinValue;

        /// <summary>
        /// Gets or sets minimal value for Cartesian's max torque parameter
        /// </summary>
        public double CTorqueMaxTorqueMinValue
        {
            get { return _cTorqueMaxTorqueMinValue; }
            set
            {
                _cTorqueMaxTorqueMinValue = value;
                this.OnPropertyChanged("CTorqueMaxTorqueMinValue");
            }
        }

        private double _cTorqueMaxTorqueMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Cartesian's max torque parameter
        /// </summary>
        public double CTorqueMaxTorqueMaxValue
        {
            get { return _cTorqueMaxTorqueMaxValue; }
            set
            {
                _cTorqueMaxTorqueMaxValue = value;
                this.OnPropertyChanged("CTorqueMaxTorqueMaxValue");
            }
        }

        private string _cTorqueMaxTorqueBackground;
        /// <summary>
        /// Gets or sets background color for CTorqueMaxTorque control
        /// </summary>
        public string CTorqueMaxTorqueBackground
        {
            get { return _cTorqueMaxTorqueBackground; }
            set
            {
                _cTorqueMaxTorqueBackground = value;
                this.OnPropertyChanged("CTorqueMaxTorqueBackground");
            }
        }

        private double _cTorqueMaxVelocity;
        /// <summary>
        /// Get or set Cartesian's Torque  max velocity safety mechanism
        /// </summary>
        public double CTorqueMaxVelocity
        {
            get { return _cTorqueMaxVelocity; }
            set
            {
                _cTorqueMaxVelocity = value;
                this.OnPropertyChanged("CTorqueMaxVelocity");
                this.OnParameterChanged("MAX_TORQUE_VELOCITY_PARAM", _cTorqueMaxVelocity);
            }
        }

        private double _cTorqueMaxVelocityMinValue;
        /// <summary>
        /// Gets or sets minimal value for Cartesian's torque max velocity parameter
        /// </summary>
        public double CTorqueMaxVelocityMinValue
        {
            get { return _cTorqueMaxVelocityMinValue; }
            set
            {
                _cTorqueMaxVelocityMinValue = value;
                this.OnPropertyChanged("CTorqueMaxVelocityMinValue");
            }
        }

        private double _cTorqueMaxVelocityMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Cartesian's torque max velocity parameter
        /// </summary>
        public double CTorqueMaxVelocityMaxValue
        {
            get { return _cTorqueMaxVelocityMaxValue; }
            set
            {
                _cTorqueMaxVelocityMaxValue = value;
                this.OnPropertyChanged("CTorqueMaxVelocityMaxValue");
            }
        }

        private string _cTorqueMaxVelocityBackground;
        /// <summary>
        /// Gets or sets background color for CTorqueMaxVelocity control
        /// </summary>
        public string CTorqueMaxVelocityBackground
        {
            get { return _cTorqueMaxVelocityBackground; }
            set
            {
                _cTorqueMaxVelocityBackground = value;
                this.OnPropertyChanged("CTorqueMaxVelocityBackground");
            }
        }

        /// <summary>
        /// A single value serves both acceleration and deceleration and maps to
        /// MAX_TORQUE_ACCELERATION_PARAM.
        /// </summary>
        private double _cTorqueMaxAcDc;
        /// <summary>
        /// Get or set Cartesian's Torque Acceleration/Deceleration safety mechanism
        /// </summary>
        public double CTorqueMaxAcDc
        {
            get { return _cTorqueMaxAcDc; }
            set
            {
                _cTorqueMaxAcDc = value;
                this.OnPropertyChanged("CTorqueMaxAcDc");
                this.OnParameterChanged("MAX_TORQUE_ACCELERATION_PARAM", _cTorqueMaxAcDc);
            }
        }

        private double _cTorqueMaxAcDcMinValue;
        /// <summary>
        /// Gets or sets minimal value for Cartesian's torque acceleration/deceleration parameter
        /// </summary>
        public double CTorqueMaxAcDcMinValue
        {
            get { return _cTorqueMaxAcDcMinValue; }
            set
            {
                _cTorqueMaxAcDcMinValue = value;
                this.OnPropertyChanged("CTorqueMaxAcDcMinValue");
            }
        }

        private double _cTorqueMaxAcDcMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Cartesian's torque acceleration/deceleration parameter
        /// </summary>
        public double CTorqueMaxAcDcMaxValue
        {
            get { return _cTorqueMaxAcDcMaxValue; }
            set
            {
                _cTorqueMaxAcDcMaxValue = value;
                this.OnPropertyChanged("CTorqueMaxAcDcMaxValue");
            }
        }

        /// <summary>
        /// The field name differs from the property name. Only the public name matters to bindings.
        /// </summary>
        private string _cTorqueMaxAcDcKBackground;
        /// <summary>
        /// Gets or sets background color for CTorqueMaxAcDc control
        /// </summary>
        public string CTorqueMaxAcDcBackground
        {
            get { return _cTorqueMaxAcDcKBackground; }
            set
            {
                _cTorqueMaxAcDcKBackground = value;
                this.OnPropertyChanged("CTorqueMaxAcDcBackground");
            }
        }

        /// <summary>
        /// The tracking error position and time setters send every assignment with no equality
        /// check.
        /// </summary>
        private double _maxTrackingErrorPosition;

        /// <summary>
        /// Get or set Max tracking error position safety mechanism
        /// </summary>
        public double MaxTrackingErrorPosition
        {
            get { return _maxTrackingErrorPosition; }
            set
            {
                _maxTrackingErrorPosition = value;
                this.OnPropertyChanged("MaxTrackingErrorPosition");
                this.OnParameterChanged("MAX_TRACKING_ERROR_POSITION", _maxTrackingErrorPosition);

            }
        }

        private double _maxTrackingErrorPositionMinValue;
        /// <summary>
        /// Gets or sets minimal value for Max tracking error position
        /// </summary>
        public double MaxTrackingErrorPositionMinValue
        {
            get { return _maxTrackingErrorPositionMinValue; }
            set
            {
                _maxTrackingErrorPositionMinValue = value;
                this.OnPropertyChanged("MaxTrackingErrorPositionMinValue");
            }
        }

        private double _maxTrackingErrorPositionMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Max tracking error position
        /// </summary>
        public double MaxTrackingErrorPositionMaxValue
        {
            get { return _maxTrackingErrorPositionMaxValue; }
            set
            {
                _maxTrackingErrorPositionMaxValue = value;
                this.OnPropertyChanged("MaxTrackingErrorPositionMaxValue");
            }
        }

        private string _maxTrackingErrorPositionBackground;

        /// <summary>
        /// Gets or sets background color for MaxTrackingErrorPosition control
        /// </summary>
        public string MaxTrackingErrorPositionBackground
        {
            get { return _maxTrackingErrorPositionBackground; }
            set
            {
                _maxTrackingErrorPositionBackground = value;
                this.OnPropertyChanged("MaxTrackingErrorPositionBackground");
            }
        }


        /// <summary>
        /// This is sent as MAX_TRACKING_ERROR_TIME. Its units are whatever the controller expects;
        /// this class does no conversion.
        /// </summary>
        private double _maxTrackingErrorTime;

        /// <summary>
        /// Get or set Max tracking error time safety mechanism
        /// </summary>
        public double MaxTrackingErrorTime
        {
            get { return _maxTrackingErrorTime; }
            set
            {
                _maxTrackingErrorTime = value;
                this.OnPropertyChanged("MaxTrackingErrorTime");
                this.OnParameterChanged("MAX_TRACKING_ERROR_TIME", _maxTrackingErrorTime);

            }
        }

        private double _maxTrackingErrorTimeMinValue;
        /// <summary>
        /// Gets or sets minimal value for Max tracking error time
        /// </summary>
        public double MaxTrackingErrorTimeMinValue
        {
            get { return _maxTrackingErrorTimeMinValue; }
            set
            {
                _maxTrackingErrorTimeMinValue = value;
                this.OnPropertyChanged("MaxTrackingErrorTimeMinValue");
            }
        }

        private double _maxTrackingErrorTimeMaxValue;
        /// <summary>
        /// Gets or sets maximal value for Max tracking error time
        /// </summary>
        public double MaxTrackingErrorTimeMaxValue
        {
            get { return _maxTrackingErrorTimeMaxValue; }
            set
            {
                _maxTrackingErrorTimeMaxValue = value;
                this.OnPropertyChanged("MaxTrackingErrorTimeMaxValue");
            }
        }

        private string _maxTrackingErrorTimeBackground;

        /// <summary>
        /// Gets or sets background color for MaxTrackingErrorTime control
        /// </summary>
        public string MaxTrackingErrorTimeBackground
        {
            get { return _maxTrackingErrorTimeBackground; }
            set
            {
                _maxTrackingErrorTimeBackground = value;
                this.OnPropertyChanged("MaxTrackingErrorTimeBackground");
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Occurs when GmasConfigurator tool model has changed
        /// </summary>
        /// <param name="oldModel">Old tool model</param>
        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
            // The handler is detached from the previous model first. Otherwise a replaced model
            // would keep calling TargetChanged on this page and keep it alive.
            if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if (this.ToolModel != null)
            {
                // The handler is attached only when a model is present. A null ToolModel leaves
                // the page with no target tracking.
                this.ToolModel.SelectedTargetChanged += TargetChanged;
            }

            // The base call comes after the event wiring, so anything it triggers already sees the
            // new subscription.
            base.OnToolModelChange(oldModel);
        }

        /// <summary>
        /// Occurs when tool model selected target has changed
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="eventArgs">Event arguments</param>
        private void TargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            // Range bounds depend on the selected target, so they are fetched again on every
            // target change.
            this.GetRangeParameter();
        }
        /// <summary>
        /// Update page by external source
        /// </summary>
        /// <param name="source">Update source</param>
        public override void UpdatePage(UpdateSource source)
        {
            // All updates are delegated to the shared base handling.
            OnUpdatePage(source);
        }
        #endregion
    }
}
