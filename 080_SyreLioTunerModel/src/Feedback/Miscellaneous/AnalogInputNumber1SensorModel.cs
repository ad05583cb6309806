/*
 * Models analog input 1 as a sensor with signal type, offset, dead bands, gain and an input
 * filter. It reads these from the tool model's parameter values after init and writes them back
 * under the same names after save. In a VPF amplifier setup, the gain follows the generic model's
 * current limit and CFM flag through event handlers. The signal type can follow the injection
 * point while this input is the direct reference. The frequency-limit flag mirrors an
 * application-wide tuning setting and is refreshed on each settings save. Every setter raises a
 * property change only when the stored value differs.
 */
using System;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using InputFilterType = SyreLio.Tuner.Model.Feedback.InputFilterType;
using SensorID = SyreLio.Tuner.Model.Feedback.SensorID;

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class AnalogInputNumber1SensorModel: SensorBaseModel, IInputFilter
    {
        #region Analog Input Parameters private info
        /// <summary>
        /// Backing fields for the values stored in AS[1], AD[1], AD[2] and AG[1].
        /// </summary>
        private float _analogOffset;
        private float _negativeDeadBand;
        private float _positiveDeadBand;
        private float _gain;
        #endregion

        #region private info
        /// <summary>
        /// Mirrors the tuning wizard's CancelFrequencyLimitation setting; it is seeded here and
        /// refreshed on registration and on each settings save.
        /// </summary>
        private bool _cancelFrequencyLimit;
        #endregion

        #region Constructor

        public AnalogInputNumber1SensorModel()
            : base(SensorID.AnalogInputNumber1)
        {
            // The field is seeded directly, so no change notification is raised during
            // construction.
            _cancelFrequencyLimit = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
            // This subscription is to an application-wide object; it is removed in
            // UnregisterGenericModelEvents and restored in RegisterGenericModelEvents.
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;
        }
        #endregion

        #region Analog Input Parameters

        #region Signal Type

        /// <summary>
        /// Defaults to Current, the same value used when a loaded signal type is not a defined enum
        /// member.
        /// </summary>
        private AnalogInputSignalType _signalType = AnalogInputSignalType.Current;
        public AnalogInputSignalType SignalType
        {
            get { return _signalType; }
            set
            {
                if (_signalType != value)
                {
                    _signalType = value;
                    OnPropertyChanged("SignalType", true);
                }
            }
        }

        #endregion

        #region AnalogOffset

        public float AnalogOffset
        {
            get
            {
                return _analogOffset;
            }
            set
            {
                if (_analogOffset != value)
                {
                    _analogOffset = value;
                    OnPropertyChanged("AnalogOffset", true);
                }
            }
        }

        #endregion

        #region NegativeDeadBand

        public float NegativeDeadBand
        {
            get
            {
                return _negativeDeadBand;
            }
            set
            {
                if (_negativeDeadBand != value)
                {
                    _negativeDeadBand = value;
                    OnPropertyChanged("NegativeDeadBand", true);
                }
            }
        }

        #endregion

        #region PositiveDeadBand

        public float PositiveDeadBand
        {
            get
            {
                return _positiveDeadBand;
            }
            set
            {
                if (_positiveDeadBand != value)
                {
                    _positiveDeadBand = value;
                    OnPropertyChanged("PositiveDeadBand", true);
                }
            }
        }

        #endregion

        #region Gain

        public float Gain
        {
            get
            {
                return _gain;
            }
            set
            {
                if (_gain != value)
                {
                    _gain = value;
                    OnPropertyChanged("Gain", true);
                }
            }
        }

        #endregion

        #endregion

        #region Filter settings

        private InputFilterType _inputFilterType;
        public InputFilterType InputFilterType
        {
            get { return _inputFilterType; }
            set
            {
                if (_inputFilterType != value)
                {
                    _inputFilterType = value;

                    // Defaults are applied only outside initialization, so values being loaded are
                    // not replaced. Switching to low-pass gives 1000 and 0.6, switching to notch
                    // gives 3000, 1 and 0, and Disabled changes nothing. These writes happen
                    // before the InputFilterType notification is raised.
                    if (!OnInit)
                    {
                        if (_inputFilterType == InputFilterType.LowPassFilter)
                        {
                            InputFilterFrequency = 1000;
                            InputFilterSecondParam = 0.6f;
                        }
                        else if (_inputFilterType == InputFilterType.NotchFilter)
                        {
                            InputFilterFrequency = 3000;
                            InputFilterSecondParam = 1;
                            InputFilterThirdParam = 0;
                        }
                    }

                    OnPropertyChanged("InputFilterType", true);
                }
            }
        }

        private float _inputFilterFrequency;
        public float InputFilterFrequency
        {
            get { return _inputFilterFrequency; }
            set
            {
                if (_inputFilterFrequency != value)
                {
                    _inputFilterFrequency = value;
                    OnPropertyChanged("InputFilterFrequency", true);
                }
            }
        }

        private float _inputFilterSecondParam;
        public float InputFilterSecondParam
        {
            get { return _inputFilterSecondParam; }
            set
            {
                // Rounds to six decimals through a string round trip. Math.Round here works on the
                // value widened to double, so 0.6f, slightly above 0.6 as a double, comes back as
                // 0.6. The result is parsed with the same current culture that formatted it.
                float val = float.Parse(Math.Round(value, 6).ToString());
                if (_inputFilterSecondParam != val)
                {
                    _inputFilterSecondParam = val;
                    OnPropertyChanged("InputFilterSecondParam", true);
                }
            }
        }

        private float _inputFilterThirdParam;
        public float InputFilterThirdParam
        {
            get { return _inputFilterThirdParam; }
            set
            {
                if (_inputFilterThirdParam != value)
                {
                    _inputFilterThirdParam = value;
                    OnPropertyChanged("InputFilterThirdParam", true);
                }
            }
        }

        public bool CancelFrequencyLimit
        {
            get { return _cancelFrequencyLimit; }
            set
            {
                if (_cancelFrequencyLimit != value)
                {
                    _cancelFrequencyLimit = value;
                    OnPropertyChanged("CancelFrequencyLimit", false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs after base init. The VPF branch sets defaults and returns, while the other two
        /// branches only choose the signal type and then fall through to the parameter reads.
        /// </summary>
        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            // Handle two cases where we need to intiialize some of the properties to default values:
            // 1. VPF during opening / creating a project
            // 2. During sensor change when new sensor is direct reference (analog input 1)
            if (initDefaults && GenericModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                SignalType = AnalogInputSignalType.Current;

                AnalogOffset = 0;
                NegativeDeadBand = 0;
                PositiveDeadBand = 0;
                // MC parameter returns either 10A or 20A, and for VPF we need the gain slope to be 1V/1A, so we must divide
                // MC by 10 to get it to the right slope (use 10 and 20 in VPF, while the glob param is actually 100 and 200
                Gain = PageModel.ToolModel.GetBestParamValueAsFloat("MC") / 10f;
                // The type is set before frequency and second parameter, so when OnInit is false
                // the setter's own 1000 and 0.6 are then overwritten with 1000 and 0.7.
                InputFilterType = InputFilterType.LowPassFilter;
                InputFilterFrequency = 1000;
                InputFilterSecondParam = 0.7f;
                // Returning here keeps stored parameter values from replacing the VPF defaults.
                return;
            }
            // During sensor change when new sensor is direct reference (analog input 1)
            else if (initDefaults && GenericModel.DirectReferenceSensorID == SensorID.AnalogInputNumber1)
            {
                SignalType = GenericModel.AnalogInput1SignalTypeByInjectionPoint;
            }
            else // Open / New
            {
                // The integer from AR[1] is cast without a check, so an undefined value is caught
                // by IsDefined and replaced with Current.
                SignalType = (AnalogInputSignalType)PageModel.ToolModel.GetBestParamValueAsInteger("AR[1]");
                if (!Enum.IsDefined(typeof(AnalogInputSignalType), SignalType))
                {
                    SignalType = AnalogInputSignalType.Current;
                }
            }

            AnalogOffset = PageModel.ToolModel.GetBestParamValueAsFloat("AS[1]");
            NegativeDeadBand = PageModel.ToolModel.GetBestParamValueAsFloat("AD[1]");
            PositiveDeadBand = PageModel.ToolModel.GetBestParamValueAsFloat("AD[2]");
            Gain = PageModel.ToolModel.GetBestParamValueAsFloat("AG[1]");

            // KV[75] holds the filter kind as a number, matched with a tolerance of 0.1: near 0
            // means disabled, near 4 means notch, and anything else means low-pass. For example,
            // 3.95 maps to notch and 2 maps to low-pass.
            float currentFilter = PageModel.ToolModel.GetBestParamValueAsFloat("KV[75]");
            if (MathUtils.AlmostEqual(currentFilter, 0.0, 0.1))
            {
                InputFilterType = InputFilterType.Disabled;
            }
            else if(MathUtils.AlmostEqual(currentFilter, 4.0, 0.1))
            {
                InputFilterType = InputFilterType.NotchFilter;
            }
            else
            {
                InputFilterType = InputFilterType.LowPassFilter;
            }
            

            // Read after the type, so any defaults from the InputFilterType setter are replaced by
            // the stored values.
            InputFilterFrequency = PageModel.ToolModel.GetBestParamValueAsFloat("KV[71]");
            InputFilterSecondParam = PageModel.ToolModel.GetBestParamValueAsFloat("KV[72]");
            InputFilterThirdParam = PageModel.ToolModel.GetBestParamValueAsFloat("KV[73]");
        }

        /// <summary>
        /// Each value goes back to the parameter it was read from, and every name is recorded in
        /// _paramsNames. The filter type is written as its numeric enum value, the counterpart of
        /// the tolerance match used when loading.
        /// </summary>
        protected override void SensorSpecificAfterSave()
        {
            PageModel.SafelyUpdateParamByFullName("AR[1]", (int)SignalType);
            _paramsNames.Add("AR[1]");

            PageModel.SafelyUpdateParamByFullName("AS[1]", AnalogOffset);
            _paramsNames.Add("AS[1]");

            PageModel.SafelyUpdateParamByFullName("AD[1]", NegativeDeadBand);
            _paramsNames.Add("AD[1]");

            PageModel.SafelyUpdateParamByFullName("AD[2]", PositiveDeadBand);
            _paramsNames.Add("AD[2]");

            PageModel.SafelyUpdateParamByFullName("AG[1]", Gain);
            _paramsNames.Add("AG[1]");

            PageModel.SafelyUpdateParamByFullName("KV[75]", (float)InputFilterType);
            _paramsNames.Add("KV[75]");

            PageModel.SafelyUpdateParamByFullName("KV[71]", InputFilterFrequency);
            _paramsNames.Add("KV[71]");

            PageModel.SafelyUpdateParamByFullName("KV[72]", InputFilterSecondParam);
            _paramsNames.Add("KV[72]");

            PageModel.SafelyUpdateParamByFullName("KV[73]", InputFilterThirdParam);
            _paramsNames.Add("KV[73]");
        }

        #region Overrides of SensorBaseModel

        /// <summary>
        /// The settings-save handler is removed before being added, so repeated registration leaves
        /// one subscription. The flag is then resynced in case settings were saved while
        /// unregistered.
        /// </summary>
        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();

            GenericModel.MaxCurrentLimitChanged += GenericModel_MaxCurrentLimitChanged;
            GenericModel.CFMChanged += GenericModel_CFMChanged;
            GenericModel.AnalogInput1SignalTypeByInjectionPointChanged += GenericModel_AnalogInput1SignalTypeByInjectionPointChanged;

            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent -= TuningWizardToolSettings_SettingsSavedEvent;
            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent += TuningWizardToolSettings_SettingsSavedEvent;
            CancelFrequencyLimit = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
        }

        /// <summary>
        /// Also drops the settings-save subscription made in the constructor or in
        /// RegisterGenericModelEvents.
        /// </summary>
        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();

            GenericModel.MaxCurrentLimitChanged -= GenericModel_MaxCurrentLimitChanged;
            GenericModel.CFMChanged -= GenericModel_CFMChanged;
            GenericModel.AnalogInput1SignalTypeByInjectionPointChanged -= GenericModel_AnalogInput1SignalTypeByInjectionPointChanged;

            EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.SettingsSavedEvent -= TuningWizardToolSettings_SettingsSavedEvent;
        }

        #endregion

        #region Events

        void GenericModel_MaxCurrentLimitChanged(object sender, EventArgs e)
        {
            // Only if feedback analog sensor (which is analog input 1 when in VPF)
            if (GenericModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                Gain = CalculateGainForVPF();
            }
        }

        /// <summary>
        /// Recomputes the gain the same way as a current-limit change.
        /// </summary>
        void GenericModel_CFMChanged(object sender, EventArgs e)
        {
            // Only if feedback analog sensor (which is analog input 1 when in VPF)
            if (GenericModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                Gain = CalculateGainForVPF();
            }
        }

        /// <summary>
        /// Follows the injection point's signal type only while this input is the direct reference
        /// sensor.
        /// </summary>
        void GenericModel_AnalogInput1SignalTypeByInjectionPointChanged(object sender, EventArgs e)
        {
            if (GenericModel.DirectReferenceSensorID == SensorID.AnalogInputNumber1)
            {
                SignalType = GenericModel.AnalogInput1SignalTypeByInjectionPoint;
            }
        }

        /// <summary>
        /// Essentially, the gain should be the current limit, where the current limit is represented in maximum 10V/10A or 10/20 when high current mode
        /// </summary>
        /// <returns></returns>
        private float CalculateGainForVPF()
        {
            // With CFM set, a limit of 20 gives a gain of 1; without it, a limit of 10 gives 1.
            return GenericModel.MaxCurrentLimit / (GenericModel.CFM ? 20 : 10);
        }

        #endregion

        #region TuningWizardToolSettings_SettingsSavedEvent

        /// <summary>
        /// Keeps the mirrored flag equal to the application-wide setting after each save.
        /// </summary>
        private void TuningWizardToolSettings_SettingsSavedEvent(object sender, EventArgs e)
        {
            CancelFrequencyLimit = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CancelFrequencyLimitation;
        }

        #endregion
    }
}
