/*
 * Holds the settings of an external-reference page and turns each user edit into a device
 * parameter write. Each setter stores a new value only when it differs from the current one. It
 * then raises a property-change notification for binding and a parameter-change notification that
 * pairs a parameter code such as "EM[9]" or "KV[61]" with the value, casting enums to int. Range
 * attributes on several properties set the bounds the validation layer accepts, but the setters
 * store and send any value. WorkingMode derives the IsECAM and IsYM flags, and
 * MasterReferenceSource and SelectedSensor together decide IsSensorVisible.
 */
using System.ComponentModel.DataAnnotations;
using SyreLio.ApplicationTools.Model.Properties;
using SyreLio.Core.Resources.Properties;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.Validation;
using ParamAttribute = SyreLio.Tuner.Model.Validation.ParamAttribute;

namespace SyreLio.ApplicationTools.Model.ExternalReference
{
    public class GenralSettingPageModel : ApplicationToolsBaseModel
    {
        /// <summary>
        /// These constants equal the property names and are passed as the property-change name, so
        /// renaming a property means changing the matching constant too.
        /// </summary>
        public const string Numerator_PARAM = "Numerator";
        public const string Denominator_PARAM = "Denominator";
        public const string VelocityFreq_PARAM = "VelocityFreq";
        public const string VelocityDamp_PARAM = "VelocityDamp";
        public const string AccelerationFreq_PARAM = "AccelerationFreq";
        public const string AccelerationDamp_PARAM = "AccelerationDamp";
        private const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        /// <summary>
        /// Tool model the page belongs to; this class only stores it and hands it back.
        /// </summary>
        private SyreLio.Tuner.Model.ParametersToolModelWithPages _toolModel;

        private MasterReferenceSourceEnum _masterReferenceSource;
        private EnableDisableEnum _autoEnableAtPowerOn;

        /// <summary>
        /// IsECAM and IsYM are derived from WorkingMode and raise only property changes, with no
        /// parameter writes.
        /// </summary>
        private bool _isECAM;
        private bool _isYM;

        private WorkingModeEnum _workingMode;
        private int _numerator;
        private int _denominator;
        private FirEnum _velocityFir;
        private EnableDisableEnum _velocityLowPass;
        private float _velocityFreq;
        private float _velocityDamp;
        private FirEnum _accelerationFir;
        private EnableDisableEnum _accelerationLowPass;
        private float _accelerationFreq;
        private float _accelerationDamp;
        private SensorID _selectedSensor;
        private bool _isSensorVisible;
        private int _lowModulo;
        private int _highModulo;

        public SyreLio.Tuner.Model.ParametersToolModelWithPages ToolModel
        {
            get { return _toolModel; }
            set { _toolModel = value; }
        }

        public MasterReferenceSourceEnum MasterReferenceSource
        {
            get { return _masterReferenceSource; }
            set
            {
                // The master-source parameter is written as a bool that is true only for
                // MainProfiler, not as the enum value. Sensor visibility is recomputed afterwards
                // because it depends on this source.
                if (_masterReferenceSource != value)
                {                           
                    _masterReferenceSource = value;
                    base.OnParameterChanged("MM[3]", (_masterReferenceSource == MasterReferenceSourceEnum.MainProfiler));
                    base.OnPropertyChanged("MasterReferenceSource");
                    SetIsSensorVisible();
                }
            }
        }

        public EnableDisableEnum AutoEnableAtPowerOn
        {
            get { return _autoEnableAtPowerOn; }
            set
            {
                if (_autoEnableAtPowerOn != value)
                {
                    // Here the property change is raised before the parameter change, the opposite
                    // order from MasterReferenceSource.
                    _autoEnableAtPowerOn = value;
                    base.OnPropertyChanged("AutoEnableAtPowerOn");
                    base.OnParameterChanged("RM", (int)_autoEnableAtPowerOn);
                }
            }
        }

        public bool IsECAM
        {
            get { return _isECAM; }
            set
            {
                if (_isECAM != value)
                {
                    _isECAM = value;
                    base.OnPropertyChanged("IsECAM");
                }
            }
        }

        public bool IsYM
        {
            get { return _isYM; }
            set
            {
                if (_isYM != value)
                {
                    _isYM = value;
                    base.OnPropertyChanged("IsYM");
                }
            }
        }

        public WorkingModeEnum WorkingMode
        {
            get { return _workingMode; }
            set
            {
                // Reads through the getter, which returns the field, so assigning an unchanged
                // mode raises nothing.
                if (WorkingMode != value)
                {
                    _workingMode = value;
                    // Follower clears both flags, NonPeriodicalECAM sets both, and PeriodicalECAM
                    // sets only IsECAM; any other value leaves them as they were. The flags are
                    // updated before WorkingMode is announced, so listeners that react to
                    // WorkingMode see matching flags.
                    switch (_workingMode)
                    {
                        case WorkingModeEnum.Follower:
                            IsECAM = false;
                            IsYM = false;
                            break;
                        case WorkingModeEnum.NonPeriodicalECAM:
                            IsECAM = true;
                            IsYM = true;
                            break;
                        case WorkingModeEnum.PeriodicalECAM:
                            IsECAM = true;
                            IsYM = false;
                            break;
                    }

                    base.OnPropertyChanged("WorkingMode");
                    // The enum is sent as its integer value, so renumbering WorkingModeEnum
                    // changes what is written to EM[1].
                    base.OnParameterChanged("EM[1]", (int)_workingMode);
                }
            }
        }
        
        [Param("EM[9]")]
        public int Numerator
        {
            get { return _numerator; }
            set
            {
                if (_numerator != value)
                {
                    // Numerator has no range attribute, so any integer, including zero or a
                    // negative value, passes validation.
                    _numerator = value; 
                    base.OnPropertyChanged(Numerator_PARAM);
                    OnParameterChanged("EM[9]", _numerator);
                }
            }
        }

        /// <summary>
        /// Validation accepts a Denominator of 1 or more and reports zero or negatives as errors.
        /// The setter still stores and sends such values; the attribute only reports them.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = "RangeValidationErrorFrom_DA")]
        [Param("EM[10]")]
        public int Denominator
        {
            get { return _denominator; }
            set
            {
                if (_denominator != value)
                {
                    _denominator = value;
                    base.OnPropertyChanged(Denominator_PARAM);
                    OnParameterChanged("EM[10]", _denominator);
                }
            }
        }

        public FirEnum VelocityFir
        {
            get { return _velocityFir; }
            set
            {
                if (_velocityFir != value)
                {
                    _velocityFir = value;
                    base.OnPropertyChanged("VelocityFir");
                    // The FIR choice goes to an EM register, while the low-pass enable below goes
                    // to a KV register; both are sent as enum integers.
                    base.OnParameterChanged("EM[12]", (int)_velocityFir);
                }
            }
        }

        public EnableDisableEnum VelocityLowPass
        {
            get { return _velocityLowPass; }
            set
            {
                if (_velocityLowPass != value)
                {
                    _velocityLowPass = value;
                    base.OnPropertyChanged("VelocityLowPass");
                    base.OnParameterChanged("KV[65]", (int)_velocityLowPass);
                }
            }
        }

        /// <summary>
        /// Validation accepts a frequency from 1 to 3000 inclusive; a value outside that range is
        /// still stored and written by the setter.
        /// </summary>
        [Range(1, 3000, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("KV[61]")]
        public float VelocityFreq
        {
            get { return _velocityFreq; }
            set
            {
                // Exact float comparison, so any change, however small, triggers a new parameter
                // write.
                if (_velocityFreq != value)
                {
                    _velocityFreq = value;
                    base.OnPropertyChanged(VelocityFreq_PARAM);
                    OnParameterChanged("KV[61]", _velocityFreq);
                }
            }
        }

        /// <summary>
        /// Damping is accepted from 0.3 to 0.95 inclusive; the acceleration filter below uses the
        /// same bounds with its own KV registers.
        /// </summary>
        [Range(0.3, 0.95, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("KV[62]")]
        public float VelocityDamp
        {
            get { return _velocityDamp; }
            set
            {
                if (_velocityDamp != value)
                {
                    _velocityDamp = value;
                    base.OnPropertyChanged(VelocityDamp_PARAM);
                    OnParameterChanged("KV[62]", _velocityDamp);
                }
            }
        }

        public FirEnum AccelerationFir
        {
            get { return _accelerationFir; }
            set
            {
                if (_accelerationFir != value)
                {
                    _accelerationFir = value;
                    base.OnPropertyChanged("AccelerationFir");
                    base.OnParameterChanged("EM[13]", (int)_accelerationFir);
                }
            }
        }

        public EnableDisableEnum AccelerationLowPass
        {
            get { return _accelerationLowPass; }
            set
            {
                if (_accelerationLowPass != value)
                {
                    _accelerationLowPass = value;
                    base.OnPropertyChanged("AccelerationLowPass");
                    base.OnParameterChanged("KV[70]", (int)_accelerationLowPass);
                }
            }
        }

        [Range(1, 3000, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("KV[66]")]
        public float AccelerationFreq
        {
            get { return _accelerationFreq; }
            set
            {
                if (_accelerationFreq != value)
                {
                    _accelerationFreq = value;
                    base.OnPropertyChanged(AccelerationFreq_PARAM);
                    OnParameterChanged("KV[66]", _accelerationFreq);
                }
            }
        }

        [Range(0.3, 0.95, ErrorMessageResourceType = typeof(Core.Resources.Properties.Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        [Param("KV[67]")]
        public float AccelerationDamp
        {
            get { return _accelerationDamp; }
            set
            {
                if (_accelerationDamp != value)
                {
                    _accelerationDamp = value;
                    base.OnPropertyChanged(AccelerationDamp_PARAM);
                    OnParameterChanged("KV[67]", _accelerationDamp);
                }
            }
        }

        public SensorID SelectedSensor
        {
            get { return _selectedSensor; }
            set
            {
                if (_selectedSensor != value)
                {
                    _selectedSensor = value;
                    base.OnPropertyChanged("SelectedSensor");
                    // Visibility also depends on the selected sensor, so it is recomputed on every
                    // sensor change.
                    SetIsSensorVisible();
                }
            }
        }

        /// <summary>
        /// Set in this class only through SetIsSensorVisible; it carries no parameter code, so it
        /// affects only the view.
        /// </summary>
        public bool IsSensorVisible
        {
            get { return _isSensorVisible; }
            set
            {
                if (_isSensorVisible != value)
                {
                    _isSensorVisible = value;
                    base.OnPropertyChanged("IsSensorVisible");
                }
            }
        }

        /// <summary>
        /// The sensor row is shown only when the master source is Sensor and a real sensor is
        /// selected.
        /// </summary>
        private void SetIsSensorVisible()
        {
            // For example, Sensor as the source with an Undefined sensor gives false, Sensor with
            // a defined sensor gives true, and MainProfiler gives false whatever sensor is chosen.
            if (SelectedSensor != SensorID.Undefined && MasterReferenceSource == MasterReferenceSourceEnum.Sensor)
            {
                IsSensorVisible = true;
            }
            else
            {
                IsSensorVisible = false;
            }
        }

        /// <summary>
        /// The two modulo bounds go to separate YM registers, and no ordering between LowModulo and
        /// HighModulo is checked here.
        /// </summary>
        [Param("YM[1]")]
        public int LowModulo
        {
            get { return _lowModulo; }
            set
            {
                if (_lowModulo != value)
                {
                    _lowModulo = value;
                    base.OnPropertyChanged("LowModulo");
                    OnParameterChanged("YM[1]", _lowModulo);
                }
            }
        }

        [Param("YM[2]")]
        public int HighModulo
        {
            get { return _highModulo; }
            set
            {
                if (_highModulo != value)
                {
                    _highModulo = value;
                    base.OnPropertyChanged("HighModulo");
                    OnParameterChanged("YM[2]", _highModulo);
                }
            }
        }

        

    }
}
