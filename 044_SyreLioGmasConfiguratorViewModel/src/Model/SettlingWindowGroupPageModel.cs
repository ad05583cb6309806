/*
 * Holds the PROFILE_TIME and FOVERALL_MOTION_TIME values for the settling window group page, each
 * with a min/max range. Value setters skip changes within Epsilon; otherwise they raise
 * PropertyChanged and then OnParameterChanged. Range setters always notify and never clamp the
 * value. When a tool model is attached, its SelectedTargetChanged event is subscribed and triggers
 * GetRangeParameter to reload the ranges.
 */
using System;
using System.Linq;
using SyreLio.Target.Model;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// SettlingWindowGroup Page Model.
    /// </summary>
    public class SettlingWindowGroupPageModel: GmasConfiguratorPageModel
    {
        private double _lastProfileTime;
        private double _lastProfileTimeMinValue;
        private double _lastProfileTimeMaxValue;

        private double _lastMotionTime;
        private double _lastMotionTimeMinValue;
        private double _lastMotionTimeMaxValue;
        

        public SettlingWindowGroupPageModel()
        {
            // Values and ranges start at 0.0 until they are assigned.
            ID = GmasConfiguratorPageModelID.SettlingWindowGroup;
        }
        #region Page Fields
        /// <summary>
        /// Get/set "PROFILE_TIME" parameter.
        /// </summary>
        public double LastProfileTime
        {
            get { return _lastProfileTime; }

            set
            {
                // Example: with 2.5 stored, assigning 2.5 again does nothing. Assigning a value
                // that differs by more than Epsilon stores it and reports PROFILE_TIME.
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
                // Only the bound is stored; LastProfileTime is not checked against it here.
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
        /// Get/set "FOVERALL_MOTION_TIME" parameter.
        /// </summary>
        public double LastMotionTime
        {
            get
            {
                return _lastMotionTime;
            }

            set
            {
                // The same Epsilon filter applies, so only a real change reaches the parameter
                // notification.
                if (Math.Abs(_lastMotionTime - value) > Epsilon)
                {
                    _lastMotionTime = value;
                    OnPropertyChanged(nameof(LastMotionTime));
                    OnParameterChanged("FOVERALL_MOTION_TIME", _lastMotionTime);
                }
            }
        }

        /// <summary>
        /// Property Get/Set The minimum value from the Range for "FOVERALL_MOTION_TIME" parameter.
        /// </summary>
        public double LastMotionTimeMinValue
        {
            get { return _lastMotionTimeMinValue; }

            set
            {
                _lastMotionTimeMinValue = value;
                OnPropertyChanged(nameof(LastMotionTimeMinValue));
            }
        }

        /// <summary>
        /// Property Get/Set The maximum value from the Range for "FOVERALL_MOTION_TIME" parameter.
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
            // Detaches from the old tool model first, so target changes from a replaced tool model
            // no longer reload this page.
            if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }

            if(ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += TargetChanged;
            }

            // The base implementation runs after this page's subscription is in place.
            base.OnToolModelChange(oldModel);
        }
        #endregion

        private void TargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // Only the ranges are reloaded; current values are not read by this handler.
            GetRangeParameter();
        }

        public override void UpdatePage(UpdateSource source)
        {
            // Passes the given UpdateSource straight to the base OnUpdatePage.
            OnUpdatePage(source);
        }
    }
}
