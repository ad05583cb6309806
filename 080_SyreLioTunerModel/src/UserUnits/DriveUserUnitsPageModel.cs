/*
 * A validating page model for the drive's unit conversion ratios and the position and velocity
 * polarity. Ten double properties form five numerator/denominator pairs: position units, gear,
 * feed constant, velocity units and acceleration units. Each pair carries a Param attribute naming
 * its FC parameter and a Range of 1 to Int32.MaxValue whose message comes from
 * RangeValidationError_ResourceName. Every ratio setter stores the value, raises OnPropertyChanged
 * with true, and reports the parameter name and value through ParameterChanged. The two polarity
 * setters read the current OF[14] word from ToolModel, change one bit in it, and report the whole
 * word.
 */
using SyreLio.Core.Resources.Properties;
using SyreLio.Core.WPF;
using SyreLio.ErrorProcessing;
using System;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.Validation;
using System.ComponentModel.DataAnnotations;

namespace SyreLio.Tuner.Model.UserUnits
{
    public class DriveUserUnitsPageModel : ValidationViewModelBase
    {
        public event ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// Null by default. PositionPolarity and VelocityPolarity call into it, so it must be
        /// assigned before either of them changes.
        /// </summary>
        protected TunerToolModel _toolModel = null;
        public virtual TunerToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                _toolModel = value;
            }
        }

        public const string PositionUnitsRatioNumerator_PARAM = "PositionUnitsRatioNumerator";
        /// <summary>
        /// The Range limits apply to this double property, so 0 or 0.5 is outside the range. The
        /// setter itself applies no range check and stores and reports any value.
        /// </summary>
        [Param("FC[1]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double PositionUnitsRatioNumerator
        {
            get
            {
                return _positionUnitsRatioNumerator;
            }
            set
            {
                // Exact double comparison: assigning the same value raises no notification and no
                // parameter report.
                if (_positionUnitsRatioNumerator != value)
                {
                    _positionUnitsRatioNumerator = value;

                    OnPropertyChanged(PositionUnitsRatioNumerator_PARAM, true);

                    // Reported as the stored double, under the same name that is given in the
                    // Param attribute.
                    OnParameterChanged("FC[1]", _positionUnitsRatioNumerator);
                }
            }
        }

        public const string PositionUnitsRatioDenominator_PARAM = "PositionUnitsRatioDenominator";
        [Param("FC[2]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double PositionUnitsRatioDenominator
        {
            get
            {
                return _positionUnitsRatioDenominator;
            }
            set
            {
                if (_positionUnitsRatioDenominator != value)
                {
                    _positionUnitsRatioDenominator = value;

                    OnPropertyChanged(PositionUnitsRatioDenominator_PARAM, true);

                    OnParameterChanged("FC[2]", _positionUnitsRatioDenominator);
                }
            }
        }

        public const string GearRatioNumerator_PARAM = "GearRatioNumerator";
        /// <summary>
        /// The gear pair follows the same rules and reports under FC[5] and FC[6].
        /// </summary>
        [Param("FC[5]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double GearRatioNumerator
        {
            get
            {
                return _gearRatioNumerator;
            }
            set
            {
                if(_gearRatioNumerator != value)
                {
                    _gearRatioNumerator = value;

                    OnPropertyChanged(GearRatioNumerator_PARAM, true);

                    OnParameterChanged("FC[5]", _gearRatioNumerator);
                }
            }
        }

        public const string GearRatioDenominator_PARAM = "GearRatioDenominator";
        [Param("FC[6]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double GearRatioDenominator
        {
            get
            {
                return _gearRatioDenominator;
            }
            set
            {                
                if (_gearRatioDenominator != value)
                {
                    _gearRatioDenominator = value;

                    OnPropertyChanged(GearRatioDenominator_PARAM, true);

                    OnParameterChanged("FC[6]", _gearRatioDenominator);
                }
            }
        }

        public const string FeedConstantNumerator_PARAM = "FeedConstantNumerator";
        /// <summary>
        /// The feed constant pair reports under FC[7] and FC[8].
        /// </summary>
        [Param("FC[7]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double FeedConstantNumerator
        {
            get
            {
                return _feedConstantNumerator;
            }
            set
            {
                if (_feedConstantNumerator != value)
                {
                    _feedConstantNumerator = value;

                    OnPropertyChanged(FeedConstantNumerator_PARAM, true);

                    OnParameterChanged("FC[7]", _feedConstantNumerator);
                }
            }
        }

        public const string FeedConstantDenominator_PARAM = "FeedConstantDenominator";
        [Param("FC[8]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double FeedConstantDenominator
        {
            get
            {
                return _feedConstantDenominator;
            }
            set
            {
                if (_feedConstantDenominator != value)
                {
                    _feedConstantDenominator = value;

                    OnPropertyChanged(FeedConstantDenominator_PARAM, true);

                    OnParameterChanged("FC[8]", _feedConstantDenominator);
                }
            }
        }

        public const string VelocityUnitsRatioNumerator_PARAM = "VelocityUnitsRatioNumerator";
        /// <summary>
        /// The velocity units pair reports under FC[9] and FC[10].
        /// </summary>
        [Param("FC[9]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double VelocityUnitsRatioNumerator
        {
            get
            {
                return _velocityUnitsRatioNumerator;
            }
            set
            {
                if (_velocityUnitsRatioNumerator != value)
                {
                    _velocityUnitsRatioNumerator = value;

                    OnPropertyChanged(VelocityUnitsRatioNumerator_PARAM, true);

                    OnParameterChanged("FC[9]", _velocityUnitsRatioNumerator);
                }
            }
        }

        public const string VelocityUnitsRatioDenominator_PARAM = "VelocityUnitsRatioDenominator";
        [Param("FC[10]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double VelocityUnitsRatioDenominator
        {
            get
            {
                return _velocityUnitsRatioDenominator;
            }
            set
            {
                if (_velocityUnitsRatioDenominator != value)
                {
                    _velocityUnitsRatioDenominator = value;

                    OnPropertyChanged(VelocityUnitsRatioDenominator_PARAM, true);

                    OnParameterChanged("FC[10]", _velocityUnitsRatioDenominator);
                }
            }
        }

        public const string AccelerationUnitsRatioNumerator_PARAM = "AccelerationUnitsRatioNumerator";
        /// <summary>
        /// The acceleration units pair reports under FC[11] and FC[12].
        /// </summary>
        [Param("FC[11]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double AccelerationUnitsRatioNumerator
        {
            get
            {
                return _accelerationUnitsRatioNumerator;
            }
            set
            {
                if (_accelerationUnitsRatioNumerator != value)
                {
                    _accelerationUnitsRatioNumerator = value;

                    OnPropertyChanged(AccelerationUnitsRatioNumerator_PARAM, true);

                    OnParameterChanged("FC[11]", _accelerationUnitsRatioNumerator);
                }
            }
        }

        public const string AccelerationUnitsRatioDenominator_PARAM = "AccelerationUnitsRatioDenominator";
        [Param("FC[12]")]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = RangeValidationError_ResourceName, ErrorMessageResourceType = typeof(Resources))]
        public double AccelerationUnitsRatioDenominator
        {
            get
            {
                return _accelerationUnitsRatioDenominator;
            }
            set
            {
                if (_accelerationUnitsRatioDenominator != value)
                {
                    _accelerationUnitsRatioDenominator = value;

                    OnPropertyChanged(AccelerationUnitsRatioDenominator_PARAM, true);

                    OnParameterChanged("FC[12]", _accelerationUnitsRatioDenominator);
                }
            }
        }

        /// <summary>
        /// All ratio fields start at 0, below the Range minimum, until they are assigned.
        /// </summary>
        private double _positionUnitsRatioNumerator;
        private double _positionUnitsRatioDenominator;

        private double _gearRatioNumerator;
        private double _gearRatioDenominator;

        private double _feedConstantNumerator;
        private double _feedConstantDenominator;

        private double _velocityUnitsRatioNumerator;
        private double _velocityUnitsRatioDenominator;

        private double _accelerationUnitsRatioNumerator;
        private double _accelerationUnitsRatioDenominator;


        /// <summary>
        /// Maps to bit 7 of OF[14]: Reversed sets it, and any other Polarity value clears it.
        /// </summary>
        private Polarity _positionPolarity;
        public Polarity PositionPolarity
        {
            get
            {
                return _positionPolarity;
            }
            set
            {
                if (_positionPolarity != value)
                {
                    _positionPolarity = value;

                    OnPropertyChanged("PositionPolarity", true);

                    // Read-modify-write: the latest best value of OF[14] is fetched from ToolModel
                    // so that its other bits, including the velocity polarity bit, are reported
                    // unchanged.
                    Int32 of14 = ToolModel.GetBestParamValueAsInteger("OF[14]");
                    SetBitValue(ref of14, 7, _positionPolarity == Polarity.Reversed);
                    OnParameterChanged("OF[14]", of14);
                }
            }
        }

        private Polarity _velocityPolarity;
        /// <summary>
        /// Maps to bit 6 of the same OF[14] word that PositionPolarity changes.
        /// </summary>
        public Polarity VelocityPolarity
        {
            get
            {
                return _velocityPolarity;
            }
            set
            {
                if (_velocityPolarity != value)
                {
                    _velocityPolarity = value;

                    OnPropertyChanged("VelocityPolarity", true);

                    // The word is read fresh from ToolModel each time, so this report carries the
                    // position bit as ToolModel holds it, not as the last report from this page
                    // set it.
                    Int32 of14 = ToolModel.GetBestParamValueAsInteger("OF[14]");
                    SetBitValue(ref of14, 6, _velocityPolarity == Polarity.Reversed);
                    OnParameterChanged("OF[14]", of14);
                }
            }
        }

        /// <summary>
        /// Sets bit bitNum of num through ModelUtils when bitValue is true and clears it otherwise.
        /// The change reaches the caller through ref.
        /// </summary>
        private void SetBitValue(ref Int32 num, Int32 bitNum, bool bitValue)
        {
            if (bitValue)
            {
                ModelUtils.SetBit(ref num, bitNum);
            }
            else
            {
                ModelUtils.ClearBit(ref num, bitNum);
            }
        }

        /// <summary>
        /// Resource key shared by every Range attribute in this class, resolved against the
        /// Resources type.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorFrom_DA";

        private void OnParameterChanged(string paramName, object value)
        {
            // With no subscriber, edits change only this page model and are not reported.
            ParameterChanged?.Invoke(paramName, value);
        }

    }
}
