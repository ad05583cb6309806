/*
 * Holds four settling-window settings, the target position and velocity windows and their times,
 * as properties tagged with TR Param keys. Each setter skips an unchanged value; otherwise it
 * stores the value, raises a property-change notification under its _PARAM name, and then fires
 * ParameterChanged with the Param key. Only TargetPositionWindow carries unit factors, and it is
 * the only property the two unit-change handlers re-notify.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Validation;


namespace SyreLio.Tuner.Model
{
    public class SettlingWindowParametersPageModel : BaseWithUserUnitsPageModel
    {
        /// <summary>
        /// Subscribers receive the TR key and the new value boxed as object, after the
        /// property-change notification has been raised.
        /// </summary>
        public event Tuner.CurrentPageModel.Model.ParameterChangedEventHandler ParameterChanged;

        public const string TargetPositionWindow_PARAM = "TargetPositionWindow";
        private int _targetPositionWindow;
        /// <summary>
        /// The lower bound is -1 rather than 0, unlike the other three; the custom message flag and
        /// resource key come from the Tuner.Model Properties resources, named in full here.
        /// </summary>
        [ Param( "TR[1]" )]
        [UserUnitsRange(-1, Int32.MaxValue,
        "PositionActualFactor","PositionDS402Factor",
        CustomErrorMessageSet = true, 
        ErrorMessageResourceType = typeof(Tuner.Model.Properties.Resources),
        ErrorMessageResourceName = "TargetPositionWindowErrorMessage")]
        public int TargetPositionWindow
        {
            get { return _targetPositionWindow; }
            set
            {
                // An unchanged value stops here, with no notification and no ParameterChanged.
                if (_targetPositionWindow != value)
                {
                    _targetPositionWindow = value;
                    OnPropertyChanged(TargetPositionWindow_PARAM, true);
                    OnParameterChanged("TR[1]", _targetPositionWindow);
                }
            }
        }

        public const string TargetPositionWindowTime_PARAM = "TargetPositionWindowTime";
        private int _targetPositionWindowTime;
        /// <summary>
        /// The time and velocity windows use a plain Range of 0..int.MaxValue, so negative values
        /// fail validation; each has its own message from the Resources type imported above.
        /// </summary>
        [Param( "TR[2]" )]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "TargetPositionWindowTimeErrorMessage")]
        public int TargetPositionWindowTime
        {
            get { return _targetPositionWindowTime; }
            set
            {
                if (_targetPositionWindowTime != value)
                {
                    _targetPositionWindowTime = value;
                    OnPropertyChanged(TargetPositionWindowTime_PARAM, true);
                    OnParameterChanged("TR[2]", _targetPositionWindowTime);
                }
            }
        }

        public const string TargetVelocityWindow_PARAM = "TargetVelocityWindow";
        private int _targetVelocityWindow;
        /// <summary>
        /// This window has no unit factors, and velocity unit changes do not re-notify it.
        /// </summary>
        [Param( "TR[3]" )]
        [Range( 0, int.MaxValue,
            ErrorMessageResourceType = typeof( Resources ),
            ErrorMessageResourceName = "TargetVelocityWindowErrorMessage" )]
        public int TargetVelocityWindow
        {
            get { return _targetVelocityWindow; }
            set
            {
                if (_targetVelocityWindow != value)
                {
                    _targetVelocityWindow = value;
                    OnPropertyChanged(TargetVelocityWindow_PARAM, true);
                    OnParameterChanged("TR[3]", _targetVelocityWindow);
                }
            }
        }

        public const string TargetVelocityWindowTime_PARAM = "TargetVelocityWindowTime";
        private int _targetVelocityWindowTime;
        [Param("TR[4]")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof( Resources ),
            ErrorMessageResourceName = "TargetVelocityWindowTimeErrorMessage")]
        public int TargetVelocityWindowTime
        {
            get { return _targetVelocityWindowTime; }
            set
            {
                if (_targetVelocityWindowTime != value)
                {
                    _targetVelocityWindowTime = value;
                    OnPropertyChanged(TargetVelocityWindowTime_PARAM, true);
                    OnParameterChanged("TR[4]", _targetVelocityWindowTime);
                }
            }
        }

        /// <summary>
        /// With no subscribers, nothing is raised.
        /// </summary>
        private void OnParameterChanged(string paramName, object value)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged( paramName, value );
            }
        }

        protected override void DisplayUnitsModel_PropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only position unit changes matter here; velocity unit changes go to the base and are
            // otherwise ignored.
            base.DisplayUnitsModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "PositionUnits":
                case "PositionUnitsFactor":
                    OnPropertyChanged(TargetPositionWindow_PARAM, true);
                    break;
            }
        }

        protected override void DS402UnitsModel_PropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DS402UnitsModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // Both DS402 cases perform the same single re-notification.
                case "UseDS402Units":
                    OnPropertyChanged(TargetPositionWindow_PARAM, true);
                    break;
                case "PositionUnitsFactor":
                    OnPropertyChanged(TargetPositionWindow_PARAM, true);
                    break;
            }
        }
    }
}
