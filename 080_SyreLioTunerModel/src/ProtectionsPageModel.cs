/*
 * Exposes eight protection settings of a tuner page as bindable properties, each backed by a field
 * and tagged with a Param key. Every setter ignores an unchanged value; otherwise it stores the
 * value, raises a property-change notification under the matching _PARAM name, and then fires
 * ParameterChanged with the Param key and the new value. The two overridden unit handlers re-raise
 * notifications for the position- and velocity-related properties whenever display or DS402 units
 * change.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Validation;
using SyreLio.Core.Resources.Properties;

namespace SyreLio.Tuner.Model
{
    public class ProtectionsPageModel : BaseWithUserUnitsPageModel
    {
        /// <summary>
        /// Each value equals its property's name, and it is the name that both the setter and the
        /// unit handlers pass to OnPropertyChanged.
        /// </summary>
        public const string PositionErrorWindow_PARAM = "PositionErrorWindow";
        public const string VelocityErrorWindow_PARAM = "VelocityErrorWindow";
        public const string YawPositionError_PARAM = "YawPositionError";
        public const string CurrentLimit_PARAM = "CurrentLimit";
        public const string VelocityLimit_PARAM = "VelocityLimit";
        public const string TimeDuration_PARAM = "TimeDuration";
        public const string OvervoltageThreshold_PARAM = "OvervoltageThreshold";
        public const string UndervoltageThreshold_PARAM = "UndervoltageThreshold";

        /// <summary>
        /// Resource key shared by the Range attributes on CurrentLimit and TimeDuration for their
        /// error text.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        /// <summary>
        /// Raised only after a setter stores a changed value, with the device parameter key and the
        /// new value boxed as object, so int properties deliver a boxed int and float properties a
        /// boxed float.
        /// </summary>
        public event Tuner.CurrentPageModel.Model.ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// The Param attribute string and the key passed to OnParameterChanged are written out
        /// separately in each setter, so the two strings must be changed together to stay equal.
        /// </summary>
        private int _positionErrorWindow;
        [Param("ER[3]")]
        [UserUnitsRange(0, 1000000000,
        "PositionActualFactor", "PositionDS402Factor")]
        public int PositionErrorWindow
        {
            get { return _positionErrorWindow; }
            set
            {
                // An equal value ends here, with no notification and no ParameterChanged, so
                // reassigning the current value is silent.
                if (_positionErrorWindow != value)
                {
                    _positionErrorWindow = value;
                    // Property-change listeners are notified before ParameterChanged subscribers
                    // run.
                    OnPropertyChanged(PositionErrorWindow_PARAM, true);
                    OnParameterChanged("ER[3]", _positionErrorWindow);
                }
            }
        }

        private int _velocityErrorWindow;
        /// <summary>
        /// Same pattern with a 0..2000000000 range and velocity factors, and it is re-notified by
        /// both unit handlers.
        /// </summary>
        [Param("ER[2]")]
        [UserUnitsRange(0, 2000000000,
        "VelocityActualFactor", "VelocityDS402Factor")]
        public int VelocityErrorWindow
        {
            get { return _velocityErrorWindow; }
            set
            {
                if (_velocityErrorWindow != value)
                {
                    _velocityErrorWindow = value;
                    OnPropertyChanged(VelocityErrorWindow_PARAM, true);
                    OnParameterChanged("ER[2]", _velocityErrorWindow);
                }
            }
        }

        private int _yawPositionError;
        /// <summary>
        /// Uses a plain Range with no unit factors, yet both position unit handlers below still
        /// re-notify it.
        /// </summary>
        [Range(0, 1000000000)]
        [Param("ER[5]")]
        public int YawPositionError
        {
            get { return _yawPositionError; }
            set
            {
                if (_yawPositionError != value)
                {
                    _yawPositionError = value;
                    OnPropertyChanged(YawPositionError_PARAM, true);
                    OnParameterChanged("ER[5]", _yawPositionError);
                }
            }
        }

        private float _currentLimit;
        /// <summary>
        /// Range is 0..100 with the shared resource message; float != compares exactly, so
        /// assigning 10.0f twice is silent, while NaN, which never equals itself, notifies on every
        /// assignment.
        /// </summary>
        [Range(0, 100, ErrorMessageResourceType = typeof(Resources),
    ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("CL[2]")]
        public float CurrentLimit
        {
            get { return _currentLimit; }
            set
            {
                if (_currentLimit != value)
                {
                    _currentLimit = value;
                    OnPropertyChanged(CurrentLimit_PARAM, true);
                    OnParameterChanged("CL[2]", _currentLimit);
                }
            }
        }

        private float _velocityLimit;
        /// <summary>
        /// Its UserUnitsRange gives an empty second factor, and only the display velocity unit
        /// handler re-notifies it; the DS402 handler does not.
        /// </summary>
        [Param("CL[3]")]
        [UserUnitsRange(0, 2000000000,
        "VelocityDisplayFactor", "")]
        public float VelocityLimit
        {
            get { return _velocityLimit; }
            set
            {
                if (_velocityLimit != value)
                {
                    _velocityLimit = value;
                    OnPropertyChanged(VelocityLimit_PARAM, true);
                    OnParameterChanged("CL[3]", _velocityLimit);
                }
            }
        }

        private float _timeDuration;
        /// <summary>
        /// Range is 0..5000 with the shared resource message.
        /// </summary>
        [Param("CL[4]")]
        [Range(0, 5000, ErrorMessageResourceType = typeof(Resources),
    ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public float TimeDuration
        {
            get { return _timeDuration; }
            set
            {
                if (_timeDuration != value)
                {
                    _timeDuration = value;
                    OnPropertyChanged(TimeDuration_PARAM, true);
                    OnParameterChanged("CL[4]", _timeDuration);
                }
            }
        }

        private int _overvoltageThreshold;
        /// <summary>
        /// Neither voltage threshold carries a range attribute, and neither unit handler touches
        /// them.
        /// </summary>
        [Param("XP[1]")]
        public int OvervoltageThreshold
        {
            get { return _overvoltageThreshold; }
            set
            {
                if (_overvoltageThreshold != value)
                {
                    _overvoltageThreshold = value;
                    OnPropertyChanged(OvervoltageThreshold_PARAM, true);
                    OnParameterChanged("XP[1]", _overvoltageThreshold);
                }
            }
        }

        private int _undervoltageThreshold;
        [Param("XP[13]")]
        public int UndervoltageThreshold
        {
            get { return _undervoltageThreshold; }
            set
            {
                if (_undervoltageThreshold != value)
                {
                    _undervoltageThreshold = value;
                    OnPropertyChanged(UndervoltageThreshold_PARAM, true);
                    OnParameterChanged("XP[13]", _undervoltageThreshold);
                }
            }
        }

        /// <summary>
        /// Shared by all eight setters; when there are no subscribers, the null check makes it a
        /// no-op.
        /// </summary>
        private void OnParameterChanged(string paramName, object value)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(paramName, value);
            }
        }

        protected override void DisplayUnitsModel_PropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Base handling runs first, and property names not listed in the switch pass without
            // extra notifications.
            base.DisplayUnitsModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // For example, a PositionUnits change re-notifies PositionErrorWindow and
                // YawPositionError only; stored integers stay as they are, and only their
                // notifications are re-raised.
                case "PositionUnits":
                case "PositionUnitsFactor":
                    OnPropertyChanged(PositionErrorWindow_PARAM, true);
                    OnPropertyChanged(YawPositionError_PARAM, true);
                    break;
                case "VelocityUnits":
                case "VelocityUnitsFactor":
                    OnPropertyChanged(VelocityErrorWindow_PARAM, true);
                    OnPropertyChanged(VelocityLimit_PARAM, true);
                    break;
            }
        }

        protected override void DS402UnitsModel_PropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DS402UnitsModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // Toggling DS402 units re-notifies three properties; VelocityLimit is not among
                // them.
                case "UseDS402Units":
                    OnPropertyChanged(PositionErrorWindow_PARAM, true);
                    OnPropertyChanged(YawPositionError_PARAM, true);
                    OnPropertyChanged(VelocityErrorWindow_PARAM, true);
                    break;
                // The factor names match those in the display handler but map to a narrower set
                // here: a velocity factor change re-notifies only VelocityErrorWindow.
                case "PositionUnitsFactor":
                    OnPropertyChanged(PositionErrorWindow_PARAM, true);
                    OnPropertyChanged(YawPositionError_PARAM, true);
                    break;
                case "VelocityUnitsFactor":
                    OnPropertyChanged(VelocityErrorWindow_PARAM, true);
                    break;
            }
        }

    }
}
