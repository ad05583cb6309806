namespace SyreLio.Tuner.Model.Gantry
{
    using System.ComponentModel.DataAnnotations;
    using SyreLio.Tuner.Model.Velocity_Position;
    using A;
    using A.AF;
    using A.AG;
    using Core.Resources.Properties;
    using Validation;
    using PlantType = SyreLio.Tuner.A.AG.VelocityPlantIdentType;

    /// <summary>
    /// Identification model for gantry plants.
    /// </summary>
    public class GantryIdentificationModel : VelocityPositionIdentificationModel
    {
        #region Properties

        /// <summary>
        /// Name of the ER5 parameter
        /// </summary>
        public const string ER5_PARAM = "ER5";

        /// <summary>
        /// <see cref="GantrySineSweepModel"/> object with the gantry sine sweep parameters
        /// </summary>
        private GantrySineSweepModel _gantrySineSweepModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="GantryIdentificationModel" /> class.
        /// </summary>
        public GantryIdentificationModel()
            : base()
        {
            FastIdData = new VelocityFastIdDataModel();
            TrackingLimits = new VelocityIdentificationTrackingLimitsModel();
            VelPosDesignData = new VelPosDesignDataModel();

            // The setter stores the value only as a GantrySineSweepModel, so a
            // GantrySineSweepModel is assigned here for the getter to return a non-null object.
            VelocitySineSweepModel = new GantrySineSweepModel();

            // Both current levels start at 40 for gantry plants.
            CurrentLevel = 40; // 40
            FastCurrentLevel = 40; // 40
        }

        /// <summary>
        /// Gets the plant types that are valid for using this model
        /// </summary>
        public override PlantType[] RelevantPlantTypes => new[] { PlantType.Gantry, PlantType.DriveUsedForCoupledAxes };

        /// <summary>
        /// Gets or sets the object holding the sine sweep parameters
        /// </summary>
        /// <value>
        /// The object holding the sine sweep parameters.
        /// </value>
        public override VelocitySineSweepModel VelocitySineSweepModel
        {
            get
            {
                return _gantrySineSweepModel;
            }

            set
            {
                // A value that is not a GantrySineSweepModel, including null, leaves the backing
                // field null rather than throwing.
                _gantrySineSweepModel = value as GantrySineSweepModel;
            }
        }
        /// <summary>
        /// Returns a copy of the velocity controller part of the display parameters
        /// </summary>
        public override VelocityControllerClass VelocityController => GenericModel.GantryVelocityController;

        /// <summary>
        /// Returns a copy of the position controller part of the display parameters
        /// </summary>
        public override PositionControllerClass PositionController => GenericModel.GantryPositionController;

        #endregion  // Properties

        /// <summary>
        /// Gets or sets the value of ER5
        /// </summary>
        /// <value>The value of ER5.</value>
        [Range(0, 1000000000)]
        public int ER5
        {
            get
            {
                // When TrackingLimits is null the getter reports 100000000, but the setter still
                // dereferences TrackingLimits and would throw.
                return TrackingLimits?.ER5 ?? 100000000;
            }

            set
            {
                // Assigning an unchanged value raises no notifications and does not mark the
                // serialized parameters as changed.
                if (TrackingLimits.ER5 != value)
                {
                    TrackingLimits.ER5 = value;
                    // ER5 is raised first and serialization is flagged second, so listeners see
                    // the new value before the parameters are treated as changed.
                    OnPropertyChanged(ER5_PARAM, true);
                    OnSerializeParamsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity controller gain. ZF[13]
        /// </summary>
        [Range(0, 100, ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("ZF[13]")]
        public override double VelocityControllerGain
        {
            get
            {
                // With no SineSweepData the gain reads as 0, while the setter below throws on a
                // null SineSweepData.
                if (SineSweepData != null)
                {
                    return SineSweepData.VelocityControllerGain;
                }

                return 0;
            }

            set
            {
                // Range [0, 100] is enforced only by DataAnnotations validation; this setter
                // stores whatever value it receives.
                SineSweepData.VelocityControllerGain = value;
            }
        }

        /// <summary>
        /// Gets or sets the time delay estimation. ZF[14]
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("ZF[14]")]
        public override double VelocityControllerZero
        {
            get
            {
                if (SineSweepData != null)
                {
                    return SineSweepData.VelocityControllerZero;
                }

                // Reads as 0 when SineSweepData is missing, within the validated range of 0 to
                // 1000.
                return 0;
            }

            set
            {
                SineSweepData.VelocityControllerZero = value;
            }
        }

        /// <summary>
        /// Gets or sets the position controller gain. ZF[15]
        /// </summary>
        [Param("ZF[15]")]
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        public override double PositionControllerGain
        {
            get
            {
                if (SineSweepData != null)
                {
                    return SineSweepData.PositionControllerGain;
                }

                // Reads as 0 when SineSweepData is missing, within the validated range of 0 to
                // 1000.
                return 0;
            }

            set
            {
                SineSweepData.PositionControllerGain = value;
            }
        }

        /// <summary>
        /// Gets or sets the low pass filter frequency. ZF[17]
        /// </summary>
        [Range(0, 4000, ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("ZF[17]")]
        public override double LpfFrequency
        {
            get
            {
                if (SineSweepData != null)
                {
                    return SineSweepData.LpfFrequency;
                }

                // Reads as 0 when SineSweepData is missing, within the validated range of 0 to
                // 4000.
                return 0;
            }

            set
            {
                SineSweepData.LpfFrequency = value;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the SineSweepData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void SineSweepData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events with a null or empty property name are ignored entirely, so no model-level
            // notification is sent for "all properties changed".
            if (e != null && !string.IsNullOrEmpty(e.PropertyName))
            {
                // Every named change is re-raised on this model first; only the four controller
                // properties also send their ZF index and current value to OnModelPropertyChanged.
                OnPropertyChanged(e.PropertyName, true);

                switch (e.PropertyName)
                {
                    case VelocityControllerGain_PARAM:
                        // The ZF index passed here must match the Param attribute on the property,
                        // for example ZF[13] for VelocityControllerGain.
                        OnModelPropertyChanged(VelocityControllerGain_PARAM, "ZF[13]", VelocityControllerGain);
                        break;
                    case VelocityControllerZero_PARAM:
                        OnModelPropertyChanged(VelocityControllerZero_PARAM, "ZF[14]", VelocityControllerZero);
                        break;
                    case PositionControllerGain_PARAM:
                        OnModelPropertyChanged(PositionControllerGain_PARAM, "ZF[15]", PositionControllerGain);
                        break;
                    case LpfFrequency_PARAM:
                        OnModelPropertyChanged(LpfFrequency_PARAM, "ZF[17]", LpfFrequency);
                        break;
                }
            }
        }
        /// <summary>
        /// Handles the PropertyChanged event of the _displayUnitsModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void DisplayUnitsModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Base handling runs first; ER5 is then re-announced because its displayed value
            // depends on the position units.
            base.DisplayUnitsModel_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "PositionUnits":
                case "PositionUnitsFactor":
                    // Both unit name and unit factor changes alter how ER5 is shown, though the
                    // stored ER5 itself is not changed.
                    OnPropertyChanged(ER5_PARAM, true);
                    break;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the _ds402UnitsModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void DS402UnitsModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Base handling runs first so its unit state is updated before ER5 is re-announced.
            base.DS402UnitsModel_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "UseDS402Units":
                case "PositionUnitsFactor":
                    // Switching DS402 units on or off, or changing their factor, changes ER5's
                    // presentation, so bindings are refreshed.
                    OnPropertyChanged(ER5_PARAM, true);
                    break;
            }
        }
    }
}
