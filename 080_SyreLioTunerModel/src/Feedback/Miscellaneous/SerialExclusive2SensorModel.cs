/*
 * Models the second serial-exclusive sensor. Unlike the PWM model, its setters only clamp values
 * and raise property changes; nothing reaches the tool until SensorSpecificBeforeSave writes
 * CA[10], CA[14], CA[30], CA[39] and GS[12]. Clock frequency, input filter and first clock delay
 * share the packed CA[30] word. Init unpacks that word and save repacks it with mirrored SetBits
 * calls, so the cached word must be loaded before saving.
 */
using System;
using System.Linq;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class SerialExclusive2SensorModel : SensorBaseModel, IClockFrequencyWithDelay
    {
        #region Constants

        /// <summary>
        /// Used both for defaults and when the stored CA[10] falls outside 9 to 24.
        /// </summary>
        private const int DEFAULT_DATA_BITS = 15;

        #endregion Constants

        #region Fields

        private int _deadZone;
        private int _inputFilter;
        private ClockFrequency _clockFrequency;
        private int _dataBits;
        private double _firstClockDelay;
        private UseAsAutoFocusEnum _useAsAutoFocus;
        private int _ca30;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SerialExclusive2SensorModel()
            : base(SensorID.SerialExclusive2)
        {
        }

        #endregion Constructors

        #region Parameters
        /// <summary>
        /// Multiplier property
        /// </summary>
        private int _multiplier = 1;

        public int Multiplier
        {
            get { return _multiplier; }
            set
            {
                if (_multiplier != value)
                {
                    // Values below 1 become 1. The clamp runs after the change check, so setting 0
                    // when the value is already 1 still raises a notification.
                    _multiplier = Math.Min(Int32.MaxValue, Math.Max(1, value));
                    OnPropertyChanged("Multiplier", true);
                }
            }
        }

        /// <summary>
        /// Dead Zone property
        /// </summary>
        public int DeadZone
        {
            get { return _deadZone; }
            set
            {
                if (_deadZone != value)
                {

                    // Clamped to 0 through 8196.
                    _deadZone = Math.Min(8196, Math.Max(0, value));
                    OnPropertyChanged("DeadZone", true);
                }
            }
        }

        /// <summary>
        /// Input Filter property
        /// </summary>
        public int InputFilter
        {
            get { return _inputFilter; }
            set
            {
                if (value != _inputFilter)
                {
                    _inputFilter = value;
                    OnPropertyChanged("InputFilter", true);
                }
            }
        }

        public ClockFrequency ClockFrequency
        {
            get { return _clockFrequency; }
            set
            {
                if (value != _clockFrequency)
                {
                    _clockFrequency = value;
                    if (!OnInit)
                    {
                        //changing the clock frequency will change the conversion for the 
                        //cut-off frequency input box, the numbers presented to the user
                        //already calculated.
                        //we want to reset it to a default.
                        InputFilter = 120;
                    }
                    OnPropertyChanged("ClockFrequency", true);
                }
            }
        }


        public int DataBits
        {
            get { return _dataBits; }
            set
            {
                if (_dataBits != value)
                {
                    // Clamped to 9 through 24 when set directly; init instead replaces
                    // out-of-range stored values with the default.
                    _dataBits = Math.Min(24, Math.Max(9, value));
                    OnPropertyChanged("DataBits", true);
                }
            }
        }



        /// <summary>
        /// First Clock Delay property
        /// </summary>
        public double FirstClockDelay
        {
            get { return _firstClockDelay; }
            set
            {
                if (_firstClockDelay != value)
                {
                    _firstClockDelay = value;
                    // Capped at 15 divided by the clock frequency in MHz and floored at 0. The cap
                    // uses whatever ClockFrequency holds at that moment, so the clock must be set
                    // before the delay.
                    _firstClockDelay = Math.Min(value, (15 / SensorUtils.GetClockFrequencyInMH(ClockFrequency)));
                    _firstClockDelay = Math.Max(_firstClockDelay, 0);
                    OnPropertyChanged("FirstClockDelay", true);
                }
            }
        }

        /// <summary>
        /// Binding property to the combo box (Enabled / Disabled)
        /// </summary>
        public UseAsAutoFocusEnum UseAsAutoFocus
        {
            get { return _useAsAutoFocus; }
            set
            {
                if (_useAsAutoFocus != value)
                {
                    _useAsAutoFocus = value;
                    OnPropertyChanged("UseAsAutoFocus", true);
                }
            }
        }

        public override bool SupportedByDriveVersion
        {
            get
            {
                return (PageModel.ToolModel.SelectedDrive == null
                    || !PageModel.ToolModel.SelectedDrive.Connected
                    || PageModel.ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.SerialExclusive2FirmwareVersion);
            }
        }

        #endregion Parameters


        #region Functions

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            // Read in both branches; Multiplier and DeadZone clamp whatever they receive.
            Multiplier = PageModel.ToolModel.GetBestParamValueAsInteger("CA[14]");
            DeadZone = PageModel.ToolModel.GetBestParamValueAsInteger("CA[39]");
            int caValue = 0;
            // Cached so that SensorSpecificBeforeSave repacks into the word read here rather than
            // into a fresh one.
            _ca30 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[30]");
            if (initDefaults)
            {
                ClockFrequency = ClockFrequency.F0625;
                DataBits = DEFAULT_DATA_BITS;
                InputFilter = 120;
            }
            else
            {
                // Takes the clock frequency field from the word. caValue is reset to zero before
                // each later extraction, so every field starts from zero.
                ModelUtils.SetBits(2, _ca30, 4, ref caValue, 0);
                ClockFrequency = SensorUtils.ConvertToSerialExclusiveClockFrequency(caValue);
                caValue = 0;
                ModelUtils.SetBits(7, _ca30, 8, ref caValue, 0);
                InputFilter = SensorUtils.ConvertToInputFilter(caValue);
                var dataBits = PageModel.ToolModel.GetBestParamValueAsInteger("CA[10]");
                // check the value if it's out of range
                if (dataBits < 9 || dataBits > 24)
                {
                    DataBits = DEFAULT_DATA_BITS;
                }
                else
                {
                    DataBits = dataBits;
                }
            }
            // Decoded after the branch so it uses the clock frequency just chosen, whether that
            // came from defaults or from storage.
            caValue = 0;
            ModelUtils.SetBits(4, _ca30, 0, ref caValue, 0);
            FirstClockDelay = SensorUtils.GetFirstClockDelay(caValue, ClockFrequency);
            // Always enabled after init; only CleanParameters disables it.
            UseAsAutoFocus = UseAsAutoFocusEnum.Enabled;
        }

        public override void InitSensorFilter(bool initDefault)
        {
            // Turns the FIR window off whatever initDefault says.
            FIRFilterWindowSize = SocketFilterWindowSize.Disabled;
        }

        protected override void SensorSpecificBeforeSave()
        {
            PageModel.SafelyUpdateParamByFullName("CA[10]", DataBits);
            _paramsNames.Add("CA[10]");
            PageModel.SafelyUpdateParamByFullName("CA[39]", DeadZone);
            _paramsNames.Add("CA[39]");
            // Repacks the three fields into the cached word, converting each back to its raw code
            // with the same widths and offsets that the init path reads.
            ModelUtils.SetBits(2, SensorUtils.ConvertFromSerialExclusiveClockFrequency(ClockFrequency), 0, ref _ca30, 4);
            ModelUtils.SetBits(7, SensorUtils.ConvertFromInputFilter(InputFilter), 0, ref _ca30, 8);
            ModelUtils.SetBits(4, SensorUtils.ConvertFirstClockDelayToBits(FirstClockDelay, ClockFrequency), 0, ref _ca30, 0);
            PageModel.SafelyUpdateParamByFullName("CA[30]", _ca30);
            _paramsNames.Add("CA[30]");
            PageModel.SafelyUpdateParamByFullName("CA[14]", Multiplier);
            _paramsNames.Add("CA[14]");
            SaveUseAsAutoFocus();
        }

        private void SaveUseAsAutoFocus()
        {
            PageModel.SafelyUpdateParamByFullName("GS[12]", (int) UseAsAutoFocus);
            _paramsNames.Add("GS[12]");
        }

        /// <summary>
        /// After the base cleanup, disables auto-focus and writes GS[12] at once, since the setter
        /// alone does not reach the tool.
        /// </summary>
        public override void CleanParameters()
        {
            base.CleanParameters();
            UseAsAutoFocus = UseAsAutoFocusEnum.Disabled;
            SaveUseAsAutoFocus();
        }

        #endregion Functions
    }
}
