/*
 * Holds the verification page's gantry controller values and the gantry filter items for binding.
 * Each numeric setter acts only on a changed value: it stores the value, raises a property change
 * under its key, and then reports the change with the controller key from its Param attribute and
 * the new value. The constructor turns on saving of recording setups in the inherited recorder
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Common.Logging;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.Model.Validation;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Resources.Properties;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionVerificationModel : VelocityPositionBaseModel, IGantryParameters
    {
        /// <summary>
        /// The verification page's tabs, by their place.
        /// </summary>
        public enum Tabs
        {
            VelocityPosition = 0,
            FilterWizard = 1
        }

        /// <summary>
        /// Keys identifying the property accessors on the model.
        /// </summary>
        public const string GantryVelocityControllerGain_PARAM = "GantryVelocityControllerGain";
        public const string GantryVelocityControllerZero_PARAM = "GantryVelocityControllerZero";
        public const string GantryPositionControllerGain_PARAM = "GantryPositionControllerGain";
        
        /// <summary>
        /// Representing the model's properties.
        /// </summary>
        private double _gantryVelocityControllerGain;
        private double _gantryVelocityControllerZero;
        private double _gantryPositionControllerGain;
       
        
        /// <summary>
        /// Starts as an empty collection, so bindings can read a collection before any list is
        /// assigned.
        /// </summary>
        private ObservableCollection<IPropItem> _gantryFiltersList = new ObservableCollection<IPropItem>();

        public VelocityPositionVerificationModel()
        {
            RecorderModel.AllowSaveRecordingSetups = true;
        }

        /// <summary>
        /// The Param key "KP[4]" appears again as a literal in the setter's report, so both must
        /// change together. Range limits this gain to 0–100 and takes its message from the shared
        /// resources, while the other two values allow 0–1000.
        /// </summary>
        [Param("KP[4]")]
        [Range(0, 100, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public double GantryVelocityControllerGain
        {
            get
            {
                return _gantryVelocityControllerGain;
            }
            set
            {
                // Exact double comparison: setting the same value again raises nothing, so
                // listeners see only real changes.
                if (_gantryVelocityControllerGain != value)
                {
                    _gantryVelocityControllerGain = value;
                    // Notify any bindings that the value has changed.
                    OnPropertyChanged(GantryVelocityControllerGain_PARAM, true);
                    // Sends the model-level change after the binding notice and reads the new
                    // value back through the getter.
                    OnModelPropertyChanged(GantryVelocityControllerGain_PARAM, "KP[4]", GantryVelocityControllerGain);
                }
            }
        }

        [Param("KI[4]")]
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public double GantryVelocityControllerZero
        {
            get
            {
                return _gantryVelocityControllerZero;
            }
            set
            {
                if (_gantryVelocityControllerZero != value)
                {
                    _gantryVelocityControllerZero = value;
                    // Notify any bindings that the value has changed.
                    OnPropertyChanged(GantryVelocityControllerZero_PARAM, true);
                    OnModelPropertyChanged(GantryVelocityControllerZero_PARAM, "KI[4]", GantryVelocityControllerZero);
                }
            }
        }

        [Param("KP[5]")]
        [Range(0, 1000, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public double GantryPositionControllerGain
        {
            get
            {
                return _gantryPositionControllerGain;
            }
            set
            {
                if (_gantryPositionControllerGain != value)
                {
                    _gantryPositionControllerGain = value;
                    // Notify any bindings that the value has changed.
                    OnPropertyChanged(GantryPositionControllerGain_PARAM, true);
                    OnModelPropertyChanged(GantryPositionControllerGain_PARAM, "KP[5]", GantryPositionControllerGain);
                }
            }
        }

        public ObservableCollection<IPropItem> GantryFiltersList
        {
            get
            {
                return _gantryFiltersList;
            }
            // Unlike the numeric setters, this has no equality check, so assigning even the same
            // collection raises the change again, and a null value is stored as given.
            set
            {
                _gantryFiltersList = value;
                OnPropertyChanged("GantryFiltersList", true);
            }
        }
    }
}
