/*
 * Holds the values for the protections group page: the MAX_VEL, MAX_AC, MAX_DC and MAX_JERK
 * limits, limit-stop deceleration and jerk, and error-stop deceleration and jerk, each with a
 * min/max range. The first five also carry a background string and the last four a validity flag.
 * These are plain bindable properties that this class never sets itself. Each value setter ignores
 * changes within Epsilon; otherwise it stores the value, raises PropertyChanged and calls
 * OnParameterChanged with the parameter name written in that setter. Attaching a tool model
 * subscribes to SelectedTargetChanged, and each target change reloads the ranges.
 */
using Common.Logging;
using SyreLio.Target.Model;
using System;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    public class ProtectionsGroupPageModel: GmasConfiguratorPageModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProtectionsGroupPageModel));

        /// <summary>
        /// Backing fields are grouped by parameter: value, range min, range max, then a background
        /// string or validity flag where one exists. The field names keep the mixed spellings they
        /// were declared with.
        /// </summary>
        private double _maxVelocity;
        private double _maxVelocityMinValue;
        private double _maxVelocityMaxValue;
        private string _maxVelocityBackground;
        
        private double _maxAC;
        private double _maxACMinValue;
        private double _maxACMaxValue;
        private string _maxACBackground;

        private double _maxDC;
        private double _mAxDCMinValue;
        private double _mAX_DCMaxValue;
        private string _maxDCBackground;

        private double _maxJERK;
        private double _mAX_JERKMinValue;
        private double _mAX_JERKMaxValue;
        private string _mAX_JERKBackground;

        private double _limitDeceleration;
        private double _limitDecelerationMinValue;
        private double _limitDecelerationMaxValue;
        private string _limitDecelerationBackground;
        private bool _limitDecelerationIsValid;

        private double _limitJerk;
        private double _limitJerkMinValue;
        private double _limitJerkMaxValue;
        private bool _limitJerkIsValid;

        private double _errorStopDeceleration;
        private double _errorStopDecelerationMinValue;
        private double _errorStopDecelerationMaxValue;
        private bool _errorStopDecelerationIsValid;

        private double _errorStopJerk;
        private double _errorStopJerkMinValue;
        private double _errorStopJerkMaxValue;
        private bool _errorStopJerkIsValid;

        /// <summary>
        /// Only the page ID is set here. All values and ranges start at 0.0, backgrounds at null
        /// and validity flags at false.
        /// </summary>
        public ProtectionsGroupPageModel()
        {
            ID = GmasConfiguratorPageModelID.ProtectionsGroup;
        }

        #region Page Fields
        /// <summary>
        /// Get/set "MAX_VEL" parameter.
        /// </summary>
        public double MaxVelocity
        {
            get { return _maxVelocity; }

            set
            {
                // Compared by absolute difference against Epsilon. Example: with 100 stored,
                // assigning 100 again raises nothing, while a change larger than Epsilon stores
                // the value, notifies the view and reports MAX_VEL.
                if (Math.Abs(_maxVelocity - value) > Epsilon)
                {
                    _maxVelocity = value;
                    OnPropertyChanged(nameof(MaxVelocity));
                    OnParameterChanged("MAX_VEL", _maxVelocity);
                }
            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "MAX_VEL" parameter.
        /// </summary>
        public double MaxVelocityMinValue
        {
            get { return _maxVelocityMinValue; }

            set
            {
                // Only the bound is stored. MaxVelocity is not clamped or revalidated when the
                // range changes.
                _maxVelocityMinValue = value;
                OnPropertyChanged(nameof(MaxVelocityMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "MAX_VEL" parameter.
        /// </summary>
        public double MaxVelocityMaxValue
        {
            get { return _maxVelocityMaxValue; }

            set
            {
                _maxVelocityMaxValue = value;
                OnPropertyChanged(nameof(MaxVelocityMaxValue));
            }
        }

        /// <summary>
        /// Property Get/Set for change Background of "MAX_VEL" in runtime.
        /// </summary>
        public string MaxVelocityBackground
        {
            get { return _maxVelocityBackground; }

            set
            {
                // Holds whatever string the caller supplies. This class does not derive it from
                // the value or the range.
                _maxVelocityBackground = value;
                OnPropertyChanged(nameof(MaxVelocityBackground));
            }
        }

        /// <summary>
        /// The property MaxAC reports under the parameter MAX_AC.
        /// </summary>
        public double MaxAC
        {
            get { return _maxAC; }

            set
            {
                if (Math.Abs(_maxAC - value) > Epsilon)
                {
                    _maxAC = value;
                    OnPropertyChanged(nameof(MaxAC));
                    OnParameterChanged("MAX_AC", _maxAC);
                }
            }
        }

        public double MaxACMinValue
        {
            get { return _maxACMinValue; }

            set
            {
                _maxACMinValue = value;
                OnPropertyChanged(nameof(MaxACMinValue));
            }
        }

        public double MaxACMaxValue
        {
            get { return _maxACMaxValue; }

            set
            {
                _maxACMaxValue = value;
                OnPropertyChanged(nameof(MaxACMaxValue));
            }
        }

        public string MaxACBackground
        {
            get { return _maxACBackground; }

            set
            {
                _maxACBackground = value;
                OnPropertyChanged(nameof(MaxACBackground));
            }
        }

        /// <summary>
        /// This property is named the same as its parameter, MAX_DC. PropertyChanged uses nameof,
        /// so the event name always follows the property name.
        /// </summary>
        public double MAX_DC
        {
            get { return _maxDC; }

            set
            {
                if (Math.Abs(_maxDC - value) > Epsilon)
                {
                    _maxDC = value;
                    OnPropertyChanged(nameof(MAX_DC));
                    OnParameterChanged("MAX_DC", _maxDC);
                }
            }
        }

        public double MAX_DCMinValue
        {
            // The MAX_DC range min is stored in _mAxDCMinValue and the range max in
            // _mAX_DCMaxValue. Both pair with _maxDC despite the different spellings.
            get { return _mAxDCMinValue; }

            set
            {
                _mAxDCMinValue = value;
                OnPropertyChanged(nameof(MAX_DCMinValue));
            }
        }

        public double MAX_DCMaxValue
        {
            get { return _mAX_DCMaxValue; }

            set
            {
                _mAX_DCMaxValue = value;
                OnPropertyChanged(nameof(MAX_DCMaxValue));
            }
        }

        public string MAX_DCBackground
        {
            get { return _maxDCBackground; }

            set
            {
                _maxDCBackground = value;
                OnPropertyChanged(nameof(MAX_DCBackground));
            }
        }

        public double MAX_JERK
        {
            get { return _maxJERK; }

            set
            {
                if (Math.Abs(_maxJERK - value) > Epsilon)
                {
                    _maxJERK = value;
                    OnPropertyChanged(nameof(MAX_JERK));
                    // Reports MAX_JERK only after the property change has been raised for the
                    // view.
                    OnParameterChanged("MAX_JERK", _maxJERK);
                }
            }
        }

        public double MAX_JERKMinValue
        {
            get { return _mAX_JERKMinValue; }

            set
            {
                _mAX_JERKMinValue = value;
                OnPropertyChanged(nameof(MAX_JERKMinValue));
            }
        }

        public double MAX_JERKMaxValue
        {
            get { return _mAX_JERKMaxValue; }

            set
            {
                _mAX_JERKMaxValue = value;
                OnPropertyChanged(nameof(MAX_JERKMaxValue));
            }
        }

        public string MAX_JERKBackground
        {
            get { return _mAX_JERKBackground; }

            set
            {
                _mAX_JERKBackground = value;
                OnPropertyChanged(nameof(MAX_JERKBackground));
            }
        }

        public double LimitDeceleration
        {
            get { return _limitDeceleration; }

            set
            {
                if (Math.Abs(_limitDeceleration - value) > Epsilon)
                {
                    _limitDeceleration = value;
                    OnPropertyChanged(nameof(LimitDeceleration));
                    // Reports under LIMIT_STOP_DECELERATION, a name different from the property
                    // name.
                    OnParameterChanged("LIMIT_STOP_DECELERATION", _limitDeceleration);
                }
            }
        }

        public double LimitDecelerationMinValue
        {
            get { return _limitDecelerationMinValue; }

            set
            {
                _limitDecelerationMinValue = value;
                OnPropertyChanged(nameof(LimitDecelerationMinValue));
            }
        }

        public double LimitDecelerationMaxValue
        {
            get { return _limitDecelerationMaxValue; }

            set
            {
                _limitDecelerationMaxValue = value;
                OnPropertyChanged(nameof(LimitDecelerationMaxValue));
            }
        }

        public string LimitDecelerationBackground
        {
            get { return _limitDecelerationBackground; }

            set
            {
                _limitDecelerationBackground = value;
                OnPropertyChanged(nameof(LimitDecelerationBackground));
            }
        }

        /// <summary>
        /// Validity flag set from outside this class. Changing it raises PropertyChanged only; it
        /// does not touch LimitDeceleration or send a parameter.
        /// </summary>
        public bool LimitDecelerationIsValid
        {
            get { return _limitDecelerationIsValid; }

            set
            {
                _limitDecelerationIsValid = value;
                OnPropertyChanged(nameof(LimitDecelerationIsValid));
            }
        }

        public double LimitJerk
        {
            get { return _limitJerk; }

            set
            {
                if (Math.Abs(_limitJerk - value) > Epsilon)
                {
                    _limitJerk = value;
                    OnPropertyChanged(nameof(LimitJerk));
                    // Reports under LIMIT_STOP_JERK.
                    OnParameterChanged("LIMIT_STOP_JERK", _limitJerk);
                }
            }
        }

        public double LimitJerkMinValue
        {
            get { return _limitJerkMinValue; }

            set
            {
                _limitJerkMinValue = value;
                OnPropertyChanged(nameof(LimitJerkMinValue));
            }
        }

        public double LimitJerkMaxValue
        {
            get { return _limitJerkMaxValue; }

            set
            {
                _limitJerkMaxValue = value;
                OnPropertyChanged(nameof(LimitJerkMaxValue));
            }
        }

        public bool LimitJerkIsValid
        {
            get { return _limitJerkIsValid; }

            set
            {
                _limitJerkIsValid = value;
                OnPropertyChanged(nameof(LimitJerkIsValid));
            }
        }

        public double ErrorStopDeceleration
        {
            get { return _errorStopDeceleration; }

            set
            {
                if (Math.Abs(_errorStopDeceleration - value) > Epsilon)
                {
                    _errorStopDeceleration = value;
                    OnPropertyChanged(nameof(ErrorStopDeceleration));
                    // Reports under ERROR_STOP_DECELERATION, using the same Epsilon filter as the
                    // other values.
                    OnParameterChanged("ERROR_STOP_DECELERATION", _errorStopDeceleration);
                }
            }
        }

        public double ErrorStopDecelerationMinValue
        {
            get { return _errorStopDecelerationMinValue; }

            set
            {
                _errorStopDecelerationMinValue = value;
                OnPropertyChanged(nameof(ErrorStopDecelerationMinValue));
            }
        }

        public double ErrorStopDecelerationMaxValue
        {
            get { return _errorStopDecelerationMaxValue; }

            set
            {
                _errorStopDecelerationMaxValue = value;
                OnPropertyChanged(nameof(ErrorStopDecelerationMaxValue));
            }
        }

        public bool ErrorStopDecelerationIsValid
        {
            get { return _errorStopDecelerationIsValid; }

            set
            {
                _errorStopDecelerationIsValid = value;
                OnPropertyChanged(nameof(ErrorStopDecelerationIsValid));
            }
        }

        public double ErrorStopJerk
        {
            get { return _errorStopJerk; }

            set
            {
                if (Math.Abs(_errorStopJerk - value) > Epsilon)
                {
                    _errorStopJerk = value;
                    OnPropertyChanged(nameof(ErrorStopJerk));
                    // Reports under ERROR_STOP_JERK.
                    OnParameterChanged("ERROR_STOP_JERK", _errorStopJerk);
                }
            }
        }

        public double ErrorStopJerkMinValue
        {
            get { return _errorStopJerkMinValue; }

            set
            {
                _errorStopJerkMinValue = value;
                OnPropertyChanged(nameof(ErrorStopJerkMinValue));
            }
        }

        public double ErrorStopJerkMaxValue
        {
            get { return _errorStopJerkMaxValue; }

            set
            {
                _errorStopJerkMaxValue = value;
                OnPropertyChanged(nameof(ErrorStopJerkMaxValue));
            }
        }

        
        public bool ErrorStopJerkIsValid
        {
            get { return _errorStopJerkIsValid; }

            set
            {
                // Like the other validity flags, this has no equality check, so assigning the same
                // value still raises PropertyChanged.
                _errorStopJerkIsValid = value;
                OnPropertyChanged(nameof(ErrorStopJerkIsValid));
            }
        }
        #endregion

        #region Override methods

        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
            // Removes the handler from the old tool model before adding it to the new one, so only
            // the current tool model's target changes reload this page's ranges.
            if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if(ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += TargetChanged;
            }

            base.OnToolModelChange(oldModel);
        }
        #endregion

        private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // Reloads the parameter ranges for the newly selected target.
            GetRangeParameter();
        }

        public override void UpdatePage(UpdateSource source)
        {
            // Passes the given UpdateSource straight to the base OnUpdatePage.
            OnUpdatePage(source);
        }
    }
}
