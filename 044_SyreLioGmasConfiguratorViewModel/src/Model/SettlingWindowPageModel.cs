/*
 * Holds the settling window page values: TARGET_RADIUS and TARGET_TIME, each with a range and a
 * background string, plus PROFILE_TIME and OVERALL_MOTION_TIME, each with a range only. Every
 * value setter compares the new value with the stored one against Epsilon. A real change stores
 * the value, raises PropertyChanged and then calls OnParameterChanged with the parameter name
 * written in that setter. Range and background setters only store and notify. Attaching a tool
 * model subscribes to its SelectedTargetChanged event, so choosing another target reloads the
 * ranges through GetRangeParameter.
 */
using System;
using System.Linq;
using SyreLio.Target.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    public class SettlingWindowPageModel: GmasConfiguratorPageModel
    {
        /// <summary>
        /// Each parameter has a value, a range min and a range max. The two target parameters also
        /// have a background string that this class never sets.
        /// </summary>
        private double _targetRadius;
        private double _targetRadiusMinValue;
        private double _targetRadiusMaxValue;
        private string _targetRadiusBackground;

        private double _targetTime;
        private double _targetTimeMinValue;
        private double _targetTimeMaxValue;
        private string _targetTimeBackground;

        private double _lastProfileTime;
        private double _lastProfileTimeMinValue;
        private double _lastProfileTimeMaxValue;

        private double _lastMotionTime;
        private double _lastMotionTimeMinValue;
        private double _lastMotionTimeMaxValue;

        public SettlingWindowPageModel()
        {
            ID = GmasConfiguratorPageModelID.SettlingWindowGroup;
        }
        #region Page Fields
        /// <summary>
        /// Get/set "TARGET_RADIUS" parameter.
        /// </summary>
        public double TargetRadius
        {
            get { return _targetRadius; }

            set
            {
                // Changes within Epsilon are dropped. Example: with 0.01 stored, assigning 0.01
                // again raises nothing, while any larger change is stored and reported as
                // TARGET_RADIUS.
                if (Math.Abs(_targetRadius - value) > Epsilon)
                {
                    _targetRadius = value;
                    OnPropertyChanged(nameof(TargetRadius));

                    // Runs after PropertyChanged, so the view is already updated when the
                    // parameter change goes out.
                    OnParameterChanged("TARGET_RADIUS", _targetRadius);
                }
            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "TARGET_RADIUS" parameter.
        /// </summary>
        public double TargetRadiusMinValue
        {
            get { return _targetRadiusMinValue; }

            set
            {
                // Only the bound is stored. TargetRadius is not clamped or revalidated when the
                // range moves.
                _targetRadiusMinValue = value;
                OnPropertyChanged(nameof(TargetRadiusMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "TARGET_RADIUS" parameter.
        /// </summary>
        public double TargetRadiusMaxValue
        {
            get { return _targetRadiusMaxValue; }

            set
            {
                _targetRadiusMaxValue = value;
                OnPropertyChanged(nameof(TargetRadiusMaxValue));
            }
        }

        /// <summary>
        /// Holds a caller-supplied string for the field's background; it is not computed from the
        /// value or the range here.
        /// </summary>
        public string TargetRadiusBackground
        {
            get { return _targetRadiusBackground; }

            set
            {
                _targetRadiusBackground = value;
                OnPropertyChanged(nameof(TargetRadiusBackground));
            }
        }

        /// <summary>
        /// Get/set "TARGET_TIME" parameter.
        /// </summary>
        public double TargetTime
        {
            get { return _targetTime; }

            set
            {
                // The same Epsilon filter applies; only a real change reports TARGET_TIME.
                if (Math.Abs(_targetTime - value) > Epsilon)
                {
                    _targetTime = value;
                    OnPropertyChanged(nameof(TargetTime));

                    OnParameterChanged("TARGET_TIME", _targetTime);
                }
            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "TARGET_TIME" parameter.
        /// </summary>
        public double TargetTimeMinValue
        {
            get { return _targetTimeMinValue; }

            set
            {
                _targetTimeMinValue = value;
                OnPropertyChanged(nameof(TargetTimeMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "TARGET_TIME" parameter.
        /// </summary>
        public double TargetTimeMaxValue
        {
            get { return _targetTimeMaxValue; }

            set
            {
                _targetTimeMaxValue = value;
                OnPropertyChanged(nameof(TargetTimeMaxValue));
            }
        }

        public string TargetTimeBackground
        {
            get { return _targetTimeBackground; }

            set
            {
                _targetTimeBackground = value;
                OnPropertyChanged(nameof(TargetTimeBackground));
            }
        }

        /// <summary>
        /// Get/set "PROFILE_TIME" parameter.
        /// </summary>
        public double LastProfileTime
        {
            get { return _lastProfileTime; }

            set
            {
                // Reports PROFILE_TIME, with the same Epsilon filter as the other values.
                if (Math.Abs(_lastProfileTime - value) > Epsilon)
                {
                    _lastProfileTime = value;
                    OnPropertyChanged(nameof(LastProfileTime));

                    OnParameterChanged("PROFILE_TIME", _lastProfileTime);
                }

            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "PROFILE_TIME" parameter.
        /// </summary>
        public double LastProfileTimeMinValue
        {
            get { return _lastProfileTimeMinValue; }

            set
            {
                // Only the bound is stored, with no effect on LastProfileTime.
                _lastProfileTimeMinValue = value;
                OnPropertyChanged(nameof(LastProfileTimeMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "PROFILE_TIME" parameter.
        /// </summary>
        public double LastProfileTimeMaxValue
        {
            get { return _lastProfileTimeMaxValue; }

            set
            {
                _lastProfileTimeMaxValue = value;
                OnPropertyChanged(nameof(LastProfileTimeMaxValue));
            }
        }

        /// <summary>
        /// Get/set "OVERALL_MOTION_TIME" parameter.
        /// </summary>
        public double LastMotionTime
        {
            get
            {
                return _lastMotionTime;
            }

            set
            {
                // Reports under OVERALL_MOTION_TIME, a name different from the property name
                // LastMotionTime.
                if (Math.Abs(_lastMotionTime - value) > Epsilon)
                {
                    _lastMotionTime = value;
                    OnPropertyChanged(nameof(LastMotionTime));

                    OnParameterChanged("OVERALL_MOTION_TIME", _lastMotionTime);
                }
            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "OVERALL_MOTION_TIME" parameter.
        /// </summary>
        public double LastMotionTimeMinValue
        {
            get { return _lastMotionTimeMinValue; }

            set
            {
                // Only the bound is stored; LastMotionTime is left unchanged.
                _lastMotionTimeMinValue = value;
                OnPropertyChanged(nameof(LastMotionTimeMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "OVERALL_MOTION_TIME" parameter.
        /// </summary>
        public double LastMotionTimeMaxValue
        {
            get { return _lastMotionTimeMaxValue; }

            set
            {
                _lastMotionTimeMaxValue = value;
                OnPropertyChanged(nameof(LastMotionTimeMaxValue));
            }
        }
        #endregion
        #region Override methods

        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
            // Unsubscribes from the old tool model before subscribing to the new one, so only the
            // current tool model's target changes reach this page.
            if (oldModel != null)
        {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if(ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += TargetChanged;
            }

            // The base implementation runs after the subscription is in place.
            base.OnToolModelChange(oldModel);
        }
        #endregion

        private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // Reloads the ranges for the newly selected target. Values are not read here.
            GetRangeParameter();
        }

        public override void UpdatePage(UpdateSource source)
        {
            // Passes the given UpdateSource straight to the base OnUpdatePage.
            OnUpdatePage(source);
        }
    }
}
