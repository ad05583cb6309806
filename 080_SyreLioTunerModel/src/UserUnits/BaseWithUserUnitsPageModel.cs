using System.ComponentModel;
using System.Linq;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Target.Model.UserUnits;

namespace SyreLio.Tuner.Model.UserUnits
{
    /// <summary>
    /// Overrides the base module class and gives it additional properties for user units and a common method to update the factor
    /// </summary>
    public class BaseWithUserUnitsPageModel : ValidationViewModelBase
    {
        private TunerToolModel _toolModel;
        private DriveDisplayUnitsModel _displayUnitsModel;
        private DriveDS402UnitsModel _ds402UnitsModel;

        /// <summary>
        /// Contains the Display and the DS402 units models
        /// </summary>
        public TunerToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != value)
                {
                    if (_toolModel != null)
                    {
                        _toolModel.SelectedTargetChanged -= SelectedTargetChanged;
                    }
                    _toolModel = value;
                    if (_toolModel != null)
                    {
                        _toolModel.SelectedTargetChanged += SelectedTargetChanged;
                        DS402UnitsModel = (_toolModel.SelectedDrive == null) ? null : _toolModel.SelectedDrive.DS402UnitsModel;
                    }
                }
            }
        }

        /// <summary>
        /// Model is all the display units
        /// </summary>
        public DriveDisplayUnitsModel DisplayUnitsModel
        {
            get { return _displayUnitsModel; }
            set
            {
                if (_displayUnitsModel != value)
                {
                    if (_displayUnitsModel != null)
                    {
                        _displayUnitsModel.PropertyChanged -= DisplayUnitsModel_PropertyChanged;
                    }
                    _displayUnitsModel = value;
                    if (_displayUnitsModel != null)
                    {
                        _displayUnitsModel.PropertyChanged += DisplayUnitsModel_PropertyChanged;
                    }
                    OnPropertyChanged("DisplayUnitsModel");
                }
            }
        }

        /// <summary>
        /// Conatins all the DS402 Units and their factors
        /// </summary>
        public DriveDS402UnitsModel DS402UnitsModel
        {
            get { return _ds402UnitsModel; }
            private set
            {
                if (_ds402UnitsModel != value)
                {
                    if (_ds402UnitsModel != null)
                    {
                        _ds402UnitsModel.PropertyChanged -= DS402UnitsModel_PropertyChanged;
                    }
                    _ds402UnitsModel = value;
                    if (_ds402UnitsModel != null)
                    {
                        _ds402UnitsModel.PropertyChanged += DS402UnitsModel_PropertyChanged;
                    }
                    OnPropertyChanged("DS402UnitsModel");
                }

            }   
        }

        #region ACTUAL - DS402

        /// <summary>
        /// Conversion factor from UserUnits to ActualInternalUnits
        /// </summary>
        public double PositionActualFactor
        {
            get { return GetPositionActualFactor(DS402UnitsModel, DisplayUnitsModel); }
        }

        /// <summary>
        /// factor for DS402 position units
        /// </summary>
        public double PositionDS402Factor
        {
            get
            {
                // With no DS402 model, or with DS402 units off, the factor is 1, so values pass
                // through unchanged.
                if (DS402UnitsModel == null || !DS402UnitsModel.UseDS402Units)
                {
                    return 1;
                }
                return DS402UnitsModel.PositionUnitsFactor;
            }
        }

        /// <summary>
        /// Conversion factor from UserUnits to ActualInternalUnits
        /// </summary>
        public double VelocityActualFactor
        {
            get { return GetVelocityActualFactor(DS402UnitsModel, DisplayUnitsModel); }
        }

        /// <summary>
        /// factor for DS402 Velocity units
        /// </summary>
        public double VelocityDS402Factor
        {
            get
            {
                if (DS402UnitsModel == null || !DS402UnitsModel.UseDS402Units)
                {
                    return 1;
                }
                return DS402UnitsModel.VelocityUnitsFactor;
            }
        }

        /// <summary>
        /// Conversion factor from UserUnits to display user units
        /// </summary>
        public double VelocityDisplayFactor
        {
            // Unlike the other factors, this one has no null guard, so it throws while
            // DisplayUnitsModel is unset.
            get { return DisplayUnitsModel.VelocityUnitsFactor; }
        }

        /// <summary>
        /// Conversion factor from UserUnits to ActualInternalUnits
        /// </summary>
        public double AccelerationActualFactor
        {
            get { return GetAccelerationActualFactor(DS402UnitsModel, DisplayUnitsModel); }
        }

        /// <summary>
        /// factor for DS402 acceleration units
        /// </summary>
        public double AccelerationDS402Factor
        {
            get
            {
                if (DS402UnitsModel == null || !DS402UnitsModel.UseDS402Units)
                {
                    return 1;
                }
                return DS402UnitsModel.AccelerationUnitsFactor;
            }
        }  

        #endregion ACTUAL - DS402

        #region Event Handlers

        /// <summary>
        /// Handles selected target changing to update units when it happens
        /// </summary>
        private void SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            // A change of drive swaps in that drive's DS402 model. Going through the setter moves
            // the PropertyChanged subscription and raises the change notice.
            DS402UnitsModel = (ToolModel.SelectedDrive == null) ? null : ToolModel.SelectedDrive.DS402UnitsModel;
        }

        /// <summary>
        /// A derived class can override this for handling display model updates
        /// </summary>
        protected virtual void DisplayUnitsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// A derived class can override this for handling ds402 model updates
        /// </summary>
        protected virtual void DS402UnitsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        #endregion Event Handlers

        #region Factors Statics functions

        /// <summary>
        /// Calculate ACTUAL - DISPLAY conversion factor
        /// </summary>
        public static double GetPositionActualFactor(DriveDS402UnitsModel ds402UnitsModel, DriveDisplayUnitsModel displayUnitsModel)
        {
            // This default of 1 is kept when there is no display model or the display is in
            // internal units, meaning no scaling.
            double result = 1;
            bool hasDS402Model = (ds402UnitsModel != null) && ds402UnitsModel.UseDS402Units;
            if (displayUnitsModel != null && displayUnitsModel.PositionUnits != PositionDisplayUnits.NoConversion)
            {
                result = displayUnitsModel.PositionUnitsFactor;
                if (hasDS402Model)
                {
                    // DS402 scaling is divided out of the display factor. For example, a display
                    // factor of 1000 with a DS402 factor of 10 gives 100.
                    result /= ds402UnitsModel.PositionUnitsFactor;
                }
            }
            return result;
        }

        /// <summary>
        /// Calculate ACTUAL - DISPLAY conversion factor
        /// </summary>
        public static double GetVelocityActualFactor(DriveDS402UnitsModel ds402UnitsModel, DriveDisplayUnitsModel displayUnitsModel)
        {
            
            double result = 1;
            bool hasDS402Model = (ds402UnitsModel != null) && ds402UnitsModel.UseDS402Units;
            if (displayUnitsModel != null && displayUnitsModel.VelocityUnits != VelocityDisplayUnits.NoConversion)
            {
                result = displayUnitsModel.VelocityUnitsFactor;
                if (hasDS402Model)
                {
                    result /= ds402UnitsModel.VelocityUnitsFactor;
                }
            }
            return result;
        }

        /// <summary>
        /// Calculate ACTUAL - DISPLAY conversion factor
        /// </summary>
        public static double GetAccelerationActualFactor(DriveDS402UnitsModel ds402UnitsModel, DriveDisplayUnitsModel displayUnitsModel)
        {
            double result = 1;
            bool hasDS402Model = (ds402UnitsModel != null) && ds402UnitsModel.UseDS402Units;
            // The acceleration factor is gated on the velocity display units, not on a separate
            // acceleration setting.
            if (displayUnitsModel != null && displayUnitsModel.VelocityUnits != VelocityDisplayUnits.NoConversion)
            {
                result = displayUnitsModel.AccelerationUnitsFactor;
                if (hasDS402Model)
                {
                    result /= ds402UnitsModel.AccelerationUnitsFactor;
                }
            }

            return result;
        }

        #endregion Factors Statics functions
    }
}
