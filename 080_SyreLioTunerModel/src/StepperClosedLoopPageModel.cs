/*
 * Holds the tuning values for a stepper closed loop page and reports edits in two ways:
 * PropertyChanged for bound views, and ParameterChanged with a drive parameter name such as
 * "KP[4]" or "HT[1]". Each tunable setter ignores an unchanged value, stores the new one and
 * raises both events. PeakCurrentDrive and ContinuousCurrentDrive act only as upper bounds for the
 * torque values. Their setters re-raise PropertyChanged for those dependent properties instead of
 * raising ParameterChanged.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Resources.Properties;
using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Core.WPF;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.Gantry;
using SyreLio.Tuner.Model.Validation;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace SyreLio.Tuner.Model
{

    /// <summary>
    /// Represents stepper closed loop screen model.
    /// </summary>
    public class StepperClosedLoopPageModel : ValidationViewModelBase
    {
        #region Public Fields

        /// <summary>
        /// Property names passed to OnPropertyChanged; they must match the property identifiers
        /// exactly, or bound views will not refresh.
        /// </summary>
        public const string VelocityGain_PROP = "VelocityGain";

        public const string VelocityIntegral_PROP = "VelocityIntegral";

        public const string PositionGain_PROP = "PositionGain";

        public const string VelocityFeedForward_PROP = "VelocityFeedForward";

        /// <summary>
        /// Despite the _PARAM suffix, these are used as property-change names for the torque and
        /// feed forward properties; the drive parameter names are the bracketed strings.
        /// </summary>
        public const string HoldingTorqueInStandStill_PARAM = "HoldingTorqueInStandStill";
        public const string TorqueWhileInConstantSpeed_PARAM = "TorqueWhileInConstantSpeed";
        public const string TorqueWhileAccelerating_PARAM = "TorqueWhileAccelerating";
        public const string AccelerationCurrentFeedForward_PARAM = "AccelerationCurrentFeedForward";
        public const string VelocityCurrentFeedForward_PARAM = "VelocityCurrentFeedForward";

        /// <summary>
        /// Holds the same text that the Range attributes below spell out as a literal
        /// ErrorMessageResourceName.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        #endregion Public Fields

        #region Protected Fields

        /// <summary>
        /// Exposed through ToolModel with no change notification.
        /// </summary>
        protected TunerToolModel _toolModel;

        #endregion Protected Fields

        #region Private Fields

        private double _velocityGain;
        private double _VelocityIntegral;
        private double _positionGain;
        /// <summary>
        /// The feed forward and current fields are float while the three gains are double; the
        /// boxed value sent with ParameterChanged keeps that type.
        /// </summary>
        private float _velocityFeedForward;
        private float _peakCurrentDrive;
        private float _continuousCurrentDrive;

        private float _holdingTorqueInStandStill;
        private float _torqueWhileInConstantSpeed;
        private float _torqueWhileAccelerating;
        private float _accelerationCurrentFeedForward;
        private float _velocityCurrentFeedForward;

        #endregion Private Fields

        #region Public Events

        /// <summary>
        /// Occurs when a single parameter changed in UI
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets or sets the model that handles all the tools functionalities.
        /// </summary>
        public TunerToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            // Assigning does not raise PropertyChanged, so bindings to ToolModel are not
            // refreshed.
            set
            {
                _toolModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the velocity gain.
        /// </summary>
        /// <value>The velocity gain.</value>
        [Range(0, 100,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("KP[4]")]
        public double VelocityGain
        {
            get
            {
                return _velocityGain;
            }
            set
            {
                // Exact comparison: setting the same value raises nothing. The value is stored
                // before either event, so handlers read the new value.
                if (_velocityGain != value)
                {
                    _velocityGain = value;
                    OnPropertyChanged(VelocityGain_PROP, true);
                    // Sends the drive parameter name from the Param attribute together with the
                    // new value; the two strings must stay identical.
                    OnParameterChanged("KP[4]", VelocityGain);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity integral.
        /// </summary>
        /// <value>The velocity integral.</value>
        [Range(0, 1000,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("KI[4]")]
        public double VelocityIntegral
        {
            get
            {
                return _VelocityIntegral;
            }
            set
            {
                // Range allows 0 to 1000 here, ten times the VelocityGain range. The attribute
                // only drives validation; the setter itself does not reject values outside it.
                if (_VelocityIntegral != value)
                {
                    _VelocityIntegral = value;
                    // Notification names come from the constants above, while the parameter names
                    // are repeated as literals matching the Param attributes.
                    OnPropertyChanged(VelocityIntegral_PROP, true);
                    OnParameterChanged("KI[4]", VelocityIntegral);
                }
            }
        }

        /// <summary>
        /// Gets or sets the position gain.
        /// </summary>
        /// <value>The position gain.</value>
        [Param("KP[5]")]
        [Range(0, 1000,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        public double PositionGain
        {
            get
            {
                return _positionGain;
            }
            set
            {
                if (_positionGain != value)
                {
                    _positionGain = value;
                    OnPropertyChanged(PositionGain_PROP, true);
                    // KP[5] shares the KP prefix with VelocityGain's KP[4]; only the index tells
                    // the two apart in ParameterChanged handlers.
                    OnParameterChanged("KP[5]", PositionGain);
                }
            }
        }

        public ObservableCollection<IPropItem> FiltersList
        {
            get
            {
                return _filtersList;
            }
            set
            {
                // There is no equality check, so every assignment raises FiltersList, even for the
                // same collection; a null assignment is stored as is.
                _filtersList = value;
                OnPropertyChanged("FiltersList", true);
            }
        }

        /// <summary>
        /// Gets or sets the velocity feed forward.
        /// </summary>
        /// <value>The velocity feed forward.</value>
        [Range(0.0, 1.0,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("FF[2]")]
        public float VelocityFeedForward
        {
            get
            {
                return _velocityFeedForward;
            }
            set
            {
                // For float fields NaN never equals itself, so assigning NaN passes this check and
                // raises both events every time.
                if (_velocityFeedForward != value)
                {
                    _velocityFeedForward = value;
                    OnPropertyChanged(VelocityFeedForward_PROP, true);
                    // Passes the field rather than the property; both hold the same value at this
                    // point.
                    OnParameterChanged("FF[2]", _velocityFeedForward);
                }
            }
        }

        /// <summary>
        /// Gets or sets the peak current drive.
        /// </summary>
        /// <value>The peak current drive.</value>
        public float PeakCurrentDrive
        {
            get
            {
                return _peakCurrentDrive;
            }
            set
            {
                // PeakCurrentDrive has no Param attribute and raises no ParameterChanged; it
                // serves only as a validation bound.
                if (_peakCurrentDrive != value)
                {
                    _peakCurrentDrive = value;
                    OnPropertyChanged("PeakCurrentDrive", true);
                    // TorqueWhileAccelerating's DynamicRange names PeakCurrentDrive as its upper
                    // limit, so re-raising its change lets bound views check it again. For
                    // example, with torque 3 and a new peak of 2, the torque becomes out of range
                    // without being edited.
                    OnPropertyChanged(TorqueWhileAccelerating_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the continuous current drive.
        /// </summary>
        /// <value>The continuous current drive.</value>
        public float ContinuousCurrentDrive
        {
            get
            {
                return _continuousCurrentDrive;
            }
            set
            {
                if (_continuousCurrentDrive != value)
                {
                    _continuousCurrentDrive = value;
                    OnPropertyChanged("ContinuousCurrentDrive", true);
                    // Both torques bounded by ContinuousCurrentDrive are re-raised for the same
                    // reason.
                    OnPropertyChanged(HoldingTorqueInStandStill_PARAM, true);
                    OnPropertyChanged(TorqueWhileInConstantSpeed_PARAM, true);
                }
            }
        }
        /// <summary>
        /// Gets or sets the holding torque in stand still.
        /// </summary>
        /// <value>The holding torque in stand still.</value>
        [Param("HT[1]")]
        [DynamicRange(0, "ContinuousCurrentDrive", CustomErrorMessageSet = true,
            ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "HoldingTorqueInStandStillErrorMessage")]
        public float HoldingTorqueInStandStill
        {
            get
            {
                return _holdingTorqueInStandStill;
            }
            set
            {
                if (_holdingTorqueInStandStill != value)
                {
                    _holdingTorqueInStandStill = value;
                    // The torque setters raise ParameterChanged before PropertyChanged, the
                    // reverse of the gain setters; handlers that rely on one event running first
                    // must allow for this order.
                    OnParameterChanged("HT[1]", _holdingTorqueInStandStill);
                    OnPropertyChanged(HoldingTorqueInStandStill_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the torque while in constant speed.
        /// </summary>
        /// <value>The torque while in constant speed.</value>
        [Param("HT[2]")]
        [DynamicRange(0, "ContinuousCurrentDrive", CustomErrorMessageSet = true,
            ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "TorqueWhileInConstantSpeedErrorMessage")]
        public float TorqueWhileInConstantSpeed
        {
            get
            {
                return _torqueWhileInConstantSpeed;
            }
            set
            {
                if (_torqueWhileInConstantSpeed != value)
                {
                    // HT[2] shares the ContinuousCurrentDrive bound with HT[1], while HT[3] uses
                    // PeakCurrentDrive.
                    _torqueWhileInConstantSpeed = value;
                    OnParameterChanged("HT[2]", _torqueWhileInConstantSpeed);
                    OnPropertyChanged(TorqueWhileInConstantSpeed_PARAM, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the torque while accelerating.
        /// </summary>
        /// <value>The torque while accelerating.</value>
        [Param("HT[3]")]
        [DynamicRange(0, "PeakCurrentDrive", CustomErrorMessageSet = true,
            ErrorMessageResourceType = typeof(Properties.Resources), ErrorMessageResourceName = "TorqueWhileAcceleratingErrorMessage")]
        public float TorqueWhileAccelerating
        {
            get
            {
                return _torqueWhileAccelerating;
            }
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
        /// Gets or sets the acceleration current feed forward.
        /// </summary>
        /// <value>The acceleration current feed forward.</value>
        [Param("FF[1]")]
        [Range(0, 2000,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        public float AccelerationCurrentFeedForward
        {
            get
            {
                return _accelerationCurrentFeedForward;
            }
            set
            {
                // The 0 to 2000 range is checked by validation only; the setter stores whatever
                // arrives.
                if (_accelerationCurrentFeedForward != value)
                {
                    _accelerationCurrentFeedForward = value;
                    OnPropertyChanged(AccelerationCurrentFeedForward_PARAM, true);
                    OnParameterChanged("FF[1]", _accelerationCurrentFeedForward);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity current feed forward.
        /// </summary>
        /// <value>The velocity current feed forward.</value>
        [Range(0, 200,
           ErrorMessageResourceType = typeof(Resources),
           ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("FF[5]")]
        public float VelocityCurrentFeedForward
        {
            get
            {
                return _velocityCurrentFeedForward;
            }
            set
            {
                // VelocityCurrentFeedForward maps to FF[5]; the FF indices used in this class are
                // 1, 2 and 5.
                if (_velocityCurrentFeedForward != value)
                {
                    _velocityCurrentFeedForward = value;
                    OnPropertyChanged(VelocityCurrentFeedForward_PARAM, true);
                    OnParameterChanged("FF[5]", _velocityCurrentFeedForward);
                }
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Handles the "ParameterChanged" event for data binded objects.
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="value"></param>
        private void OnParameterChanged(string paramName, object value)
        {
            // With no subscribers, the change is only stored and announced through
            // PropertyChanged.
            if (ParameterChanged != null)
            {
                // The handler receives the parameter name and the value boxed as object: double
                // for the gains and float for the rest.
                ParameterChanged(paramName, value);
            }

        }

        #endregion Private Methods

        /// <summary>
        /// Category identifiers for the two stepper filters, in that order.
        /// </summary>
        public string[] _stepperCategoryIDs = { "FirstStepperFilter", "SecondStepperFilter" };
        /// <summary>
        /// Created at declaration, so FiltersList stays non-null until a setter assigns null.
        /// </summary>
        private ObservableCollection<IPropItem> _filtersList = new ObservableCollection<IPropItem>();
    }
}
