/*
 * Defines the gantry variant of the velocity/position design model. It keeps its own velocity
 * gain, velocity zero and position gain, bound to the controller parameters KP[4], KI[4] and KP[5]
 * and checked against declared ranges. It limits plant evaluation to the two gantry plant
 * identification types. It points the inherited refresh, update and performance methods at the
 * gantry controllers held by GenericModel. Each gain setter stores the value and raises a property
 * notification and then a model notification, and only does so when the value really changes.
 */
using SyreLio.Tuner.A.AA;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.A.AH;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Validation;

using System;
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.Resources.Properties;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Model.Gantry
{
    public class GantryDesignModel : VelocityPositionDesignModel
    {
        #region Constants

        /// <summary>
        /// Filter index in the filter array of the gantry controller.
        /// </summary>
        public const string FirstGantryFilter_PARAM = "FirstGantryFilter";

        /// <summary>
        /// Filter index in the filter array of the gantry controller.
        /// </summary>
        public const string SecondGantryFilter_PARAM = "SecondGantryFilter";

        /// <summary>
        /// Shared by the Range attributes below to look up the localized range error message in
        /// Resources.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        #endregion

        #region Fields

        /// <summary>
        /// Backing values for the three overridden gain properties; each setter compares against
        /// these to decide whether to notify.
        /// </summary>
        private double _velocityControllerGain;
        private double _VelocityControllerZero;
        private double _positionControllerGain;

        #endregion

        #region Ctor
        /// <summary>
        /// Ctor
        /// </summary>
        public GantryDesignModel()
            : base()
        {
            // Gives the gantry model its own design-data instance, which the inherited Bandwidth
            // and SelectedObjective read and write through.
            VelPosDesignData = new VelPosDesignDataModel();
        }
        #endregion

        #region Properties

        public override VelocityPlantIdentType[] RelevantPlantTypes
        {
            get
            {
                // The inherited RefreshAchieved*Performance methods pass this to
                // CloneSelectedVelocityPlants, so only these two gantry plant types are evaluated.
                // A new array is built on each read.
                return new VelocityPlantIdentType[2] { VelocityPlantIdentType.ImproperCharge_Gantry, VelocityPlantIdentType.Proper_Gantry };
            }
        }

        /// <summary>
        /// Binds the property to controller parameter KP[4]; valid range 0 to 100.
        /// </summary>
        [Param("KP[4]")]
        [Range(0, 100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public override double VelocityControllerGain
        {
            get
            {
                return _velocityControllerGain;
            }
            set
            {
                // Exact comparison: assigning 2.5 when 2.5 is already stored raises neither
                // notification.
                if (_velocityControllerGain != value)
                {
                    _velocityControllerGain = value;
                    OnPropertyChanged(VelocityControllerGain_PARAM);
                    // Passes the getter's value, which is the value just stored.
                    OnModelPropertyChanged(VelocityControllerGain_PARAM, "KP[4]", VelocityControllerGain);
                }
            }
        }

        /// <summary>
        /// Bound to KI[4], with a wider range (0 to 1000) than the velocity gain.
        /// </summary>
        [Param("KI[4]")]
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public override double VelocityControllerZero
        {
            get
            {
                return _VelocityControllerZero;
            }
            set
            {
                if (_VelocityControllerZero != value)
                {
                    _VelocityControllerZero = value;
                    OnPropertyChanged(VelocityControllerZero_PARAM);
                    OnModelPropertyChanged(VelocityControllerZero_PARAM, "KI[4]", VelocityControllerZero);
                }
            }
        }

        /// <summary>
        /// Same Param attribute as above, written with its full namespace; bound to KP[5].
        /// </summary>
        [SyreLio.Tuner.Model.Validation.Param("KP[5]")]
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public override double PositionControllerGain
        {
            get
            {
                return _positionControllerGain;
            }
            set
            {
                if (_positionControllerGain != value)
                {
                    _positionControllerGain = value;
                    OnPropertyChanged(PositionControllerGain_PARAM);
                    OnModelPropertyChanged(PositionControllerGain_PARAM, "KP[5]", PositionControllerGain);
                }
            }
        }
        
        /// <summary>
        /// Inherited methods read and write Kp, Ki, Scheduling and Filters through this property,
        /// so for a gantry they act on GenericModel's gantry velocity controller.
        /// </summary>
        public override VelocityControllerClass VelocityController
        {
            get
            {
                return GenericModel.GantryVelocityController;
            }
        }

        /// <summary>
        /// Likewise redirects inherited position-controller access to the gantry position
        /// controller.
        /// </summary>
        public override PositionControllerClass PositionController
        {
            get
            {
                return GenericModel.GantryPositionController;
            }
        }
        #endregion

    }
}
