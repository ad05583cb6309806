/*
 * Models the port A PWM duty-cycle input as a sensor. After init it reads its settings from the
 * tool's CA and KV parameters. Its properties are exposed so that each setter reports the change
 * at once through OnParameterChanged, and its own save step writes only the pulse width. Several
 * drive values are integers shown in two unit views, Velocity as stored and Current divided by
 * 1000, and each pair shares one backing field and one change helper. The output pin is packed
 * into a cached CA[100] word, and which pins are legal depends on the sensors held by other
 * sockets, so the model listens to generic-model events and passes them on as change
 * notifications.
 */
using System;
using System.Linq;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Tuner.Model.Feedback.PulseAndDirection;
using System.ComponentModel.DataAnnotations;
using ResourcesStrings = SyreLio.Core.Resources.Strings;

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class PWMDutyCyclePortASensorModel : PulseAndDirectionSensorModel, IInputFilter
    {
        #region Fields

        /// <summary>
        /// Cached copy of the packed CA[100] word. The PWMPin setter merges its pin into this word
        /// and SensorSpecificAfterInit reads the pin back out of it, so the word must be loaded
        /// from the tool before the pin is set.
        /// </summary>
        private int _ca100;

        /// <summary>
        /// Starts at APin, so setting APin raises nothing until the pin has first moved elsewhere;
        /// SensorSpecificAfterInit covers that case with a forced notification.
        /// </summary>
        private PinSelection _pwmPin = PinSelection.APin;
        private PWMReferenceUnits _referenceUnits;
        private PWMSignals _pWMSignals;
        private float _minimumDutyCycle;
        private float _maximumDutyCycle;
        /// <summary>
        /// Raw integer shared by MinimumDutyCycleValueVelocity, which reads it as is, and
        /// MinimumDutyCycleValueCurrent, which divides it by 1000; the maximum, dead band and
        /// invalid-frequency fields below follow the same pattern.
        /// </summary>
        private int _minimumDutyCycleValue;
        private int _maximumDutyCycleValue;
        private int _deadBand;
        private int _frequencyLimit;
        private int _valueAtInvalidFrequency;

        //Input Filter
        private InputFilterType _filterType;
        private float _filterFrequency;
        private float _filterSecondParam;

        /// <summary>
        /// Last firmware version seen through DriveUpdated; SupportedByDriveVersion compares
        /// against this cached value rather than reading the drive.
        /// </summary>
        private Version _driveVersion;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PWMDutyCyclePortASensorModel()
            : base(SensorID.PWMDutyCyclePortA)
        {
        }

        #endregion Constructors

        #region Parameters

        /// <summary>
        /// Reference Units property
        /// </summary>
        public PWMReferenceUnits ReferenceUnits
        {
            get { return _referenceUnits; }
            set
            {
                if (_referenceUnits != value)
                {
                    _referenceUnits = value;
                    OnParameterChanged("CA[101]", (int)_referenceUnits);
                    OnPropertyChanged("ReferenceUnits", true);
                }
            }
        }

        /// <summary>
        /// PWM Signals Frequency property
        /// </summary>
        public PWMSignals PWMSignals
        {
            get { return _pWMSignals; }
            set
            {
                if (_pWMSignals != value)
                {
                    _pWMSignals = value;
                    // Unlike ReferenceUnits, the enum value is passed as is rather than cast to
                    // int.
                    OnParameterChanged("CA[108]", _pWMSignals);
                    OnPropertyChanged("PWMSignals", true);
                }
            }
        }

        /// <summary>
        /// PWM Pins property
        /// </summary>
        public PinSelection PWMPin
        {
            get { return _pwmPin; }
            set
            {
                if (_pwmPin != value)
                {
                    _pwmPin = value;
                    // The pin is merged into _ca100 through ModelUtils.SetBits, using the same 2
                    // and 0 arguments that SensorSpecificAfterInit uses to read it back. The whole
                    // word, not the bare pin, is then sent as CA[100].
                    ModelUtils.SetBits(2, (int)_pwmPin, 0, ref _ca100);
                    OnParameterChanged("CA[100]", _ca100);
                    OnPropertyChanged("PWMPin", true);
                }
            }
        }

        /// <summary>
        /// Minimum Duty Cycle property
        /// </summary>
        public float MinimumDutyCycle
        {
            get { return _minimumDutyCycle; }
            set
            {
                if (_minimumDutyCycle != value)
                {
                    _minimumDutyCycle = value;
                    // Stored as a fraction but sent in thousandths: 0.25 goes out as 250, and
                    // SensorSpecificAfterInit divides by 1000 to read it back.
                    OnParameterChanged("CA[103]", _minimumDutyCycle * 1000);
                    OnPropertyChanged("MinimumDutyCycle", true);
                }
            }
        }

        /// <summary>
        /// Maximum Duty Cycle property
        /// </summary>
        public float MaximumDutyCycle
        {
            get { return _maximumDutyCycle; }
            set
            {
                if (_maximumDutyCycle != value)
                {
                    _maximumDutyCycle = value;
                    // Same thousandths scaling as the minimum; the value is read back from
                    // CA[104].
                    OnParameterChanged("CA[104]", _maximumDutyCycle * 1000);
                    OnPropertyChanged("MaximumDutyCycle", true);
                }
            }
        }

        /// <summary>
        /// Minimum Duty Cycle Value Velocity property
        /// </summary>
        public int MinimumDutyCycleValueVelocity
        {
            get { return _minimumDutyCycleValue; }
            set
            {
                if (_minimumDutyCycleValue != value)
                {
                    _minimumDutyCycleValue = value;
                    // The helper sends the raw integer to CA[105] and notifies both unit views,
                    // since one field backs them both.
                    OnMinimumDutyCycleValueChanged();
                }
            }
        }

        /// <summary>
        /// Minimum Duty Cycle Value Current property
        /// </summary>
        public float MinimumDutyCycleValueCurrent
        {
            // Current view of the same integer: a stored 1250 reads as 1.25.
            get { return (float)_minimumDutyCycleValue / 1000; }
            set
            {
                // Scales to thousandths and rounds to the nearest integer, so 1.25 becomes 1250
                // and the Velocity view then reads 1250. Any precision below 0.001 is lost.
                var val = Convert.ToInt32(value * 1000);
                if (_minimumDutyCycleValue != val)
                {
                    _minimumDutyCycleValue = val;
                    OnMinimumDutyCycleValueChanged();
                }
            }
        }

        /// <summary>
        /// Maximum Duty Cycle Value Velocity property
        /// </summary>
        public int MaximumDutyCycleValueVelocity
        {
            get { return _maximumDutyCycleValue; }
            set
            {
                if (_maximumDutyCycleValue != value)
                {
                    _maximumDutyCycleValue = value;
                    OnMaximumDutyCycleValueChanged();
                }
            }
        }

        /// <summary>
        /// Maximum Duty Cycle Value Current property
        /// </summary>
        public float MaximumDutyCycleValueCurrent
        {
            get { return (float)_maximumDutyCycleValue / 1000; }
            set
            {
                // Same thousandths conversion as MinimumDutyCycleValueCurrent; the helper then
                // updates CA[106] and notifies both views.
                var val = Convert.ToInt32(value * 1000);
                if (_maximumDutyCycleValue != val)
                {
                    _maximumDutyCycleValue = val;
                    OnMaximumDutyCycleValueChanged();
                }
            }
        }

        /// <summary>
        /// Dead Band Velocity property
        /// </summary>
        public int DeadBandVelocity
        {
            get { return _deadBand; }
            set
            {
                if (_deadBand != value)
                {
                    _deadBand = value;
                    OnDeadBandChanged();
                }
            }
        }

        /// <summary>
        /// Dead Band Current property
        /// </summary>
        public float DeadBandCurrent
        {
            get { return (float)_deadBand / 1000; }
            set
            {
                // Same conversion; a dead band of 0.5 is stored and sent to CA[107] as 500.
                var val = Convert.ToInt32(value * 1000);
                if (_deadBand != val)
                {
                    _deadBand = val;
                    OnDeadBandChanged();
                }
            }
        }

        /// <summary>
        /// Frequency Limit property
        /// </summary>
        public int FrequencyLimit
        {
            get { return _frequencyLimit; }
            set
            {
                if (_frequencyLimit != value)
                {
                    _frequencyLimit = value;
                    OnParameterChanged("CA[102]", _frequencyLimit);
                    OnPropertyChanged("FrequencyLimit", true);
                }
            }
        }

        /// <summary>
        /// Initialize the sensor to this value when the
        /// PWM input has an invalid frequency in Velocity
        /// </summary>
        public int ValueAtInvalidFrequencyVelocity
        {
            get { return _valueAtInvalidFrequency; }
            set
            {
                if (_valueAtInvalidFrequency != value)
                {
                    _valueAtInvalidFrequency = value;
                    OnValueAtInvalidFrequencyChanged();
                }
            }
        }

        /// <summary>
        /// Initialize the sensor to this value when the
        /// PWM input has an invalid frequency in Current
        /// </summary>
        public float ValueAtInvalidFrequencyCurrent
        {
            get { return (float)_valueAtInvalidFrequency / 1000; }
            set
            {
                // Same conversion; the helper sends the integer to CA[109].
                var val = Convert.ToInt32(value * 1000);
                if (_valueAtInvalidFrequency != val)
                {
                    _valueAtInvalidFrequency = val;
                    OnValueAtInvalidFrequencyChanged();
                }
            }
            
        }

        /// <summary>
        /// Filter type property
        /// </summary>
        public InputFilterType InputFilterType
        {
            get { return _filterType; }
            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                    // Sent as the enum's integer before the defaults below, so KV[100] is reported
                    // ahead of KV[96] and KV[97].
                    OnParameterChanged("KV[100]", (int)_filterType);
                    // Outside init, choosing the low-pass filter seeds frequency 1000 and second
                    // parameter 0.6 through their setters, which report KV[96] and KV[97]. During
                    // init the stored values are left to the init sequence.
                    if (!OnInit && _filterType == InputFilterType.LowPassFilter)
                    {
                        // default value
                        InputFilterFrequency = 1000;
                        InputFilterSecondParam = 0.6f;
                    }
                    OnPropertyChanged("InputFilterType", true);
                }
            }
        }

        /// <summary>
        /// Input filter frequency property
        /// </summary>
        public float InputFilterFrequency
        {
            get { return _filterFrequency; }
            set
            {
                if (_filterFrequency != value)
                {
                    _filterFrequency = value;
                    OnParameterChanged("KV[96]", _filterFrequency);
                    OnPropertyChanged("InputFilterFrequency", true);
                }
            }
        }

        /// <summary>
        /// Input filter second parameter property
        /// </summary>
        public float InputFilterSecondParam
        {
            get { return _filterSecondParam; }
            set
            {
                // Rounds to six decimals and round-trips through a string so that float noise does
                // not count as a change. For example, 0.6f widens to about 0.60000002384 as a
                // double, rounds to 0.6, and parses back to 0.6f. Values that differ only past the
                // sixth decimal are treated as equal.
                var val = float.Parse(Math.Round(value, 6).ToString());
                if (_filterSecondParam != val)
                {
                    _filterSecondParam = val;
                    OnParameterChanged("KV[97]", _filterSecondParam);
                    OnPropertyChanged("InputFilterSecondParam", true);
                }
            }
        }

        /// <summary>
        /// Get the first illegal pins for the current configuration
        /// cell[0] - occupy with Resolver port
        /// cell[1] - occupy with Halls port
        /// cell[2] - occupy with Serial Exclusive
        /// </summary>
        public bool[] GetIllegalPins()
        {
            // Indexes 0, 1 and 2 correspond to pins (PinSelection)1, 2 and 3 in GetFirstLegalPin.
            // With no socket assigned, all three stay false.
            bool[] retVal = new bool[] { false, false, false };
            if (Socket != null)
            {
                // Scans sockets 1 to 4, skipping this sensor's own socket, and reads each socket's
                // sensor ID from CA[41] to CA[44]. Example: on socket 2, with CA[41] =
                // ResolverPortB and CA[43] = SerialAbsoluteEnDatPortA, the result is {true, true,
                // false}.
                for (int i = 1; i <= 4; i++)
                {
                    if (Socket.SocketNum != (SocketEnum)i)
                    {
                        var sens = (SensorID)PageModel.ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", i));
                        switch (sens)
                        {
                            case SensorID.ResolverPortB:
                                retVal[0] = true;
                                break;
                            case SensorID.HallsOnlyPortA:
                                retVal[1] = true;
                                break;
                            case SensorID.SerialExclusive:
                                // A serial-exclusive sensor blocks the third pin only when CA[83]
                                // is 0.
                                if (PageModel.ToolModel.GetBestParamValueAsInteger("CA[83]") == 0)
                                {
                                    retVal[2] = true;
                                }
                                break;
                            // Every serial sensor in this list blocks both the first and the
                            // second pin.
                            case SensorID.SerialAbsoluteBiSSPortA:
                            case SensorID.SerialAbsoluteLorvolinPortA:
                            case SensorID.SerialAbsoluteEnDatPortA:
                            case SensorID.SerialAbsoluteTamagawaPortA:
                            case SensorID.SerialAbsoluteSSIPortA:
                            case SensorID.SerialAbsoluteYaskawaPortA:
                            case SensorID.SerialAbsoluteSolneraPortA:
                            case SensorID.SerialAbsoluteBiSSGeneralPortA:
                            case SensorID.SerialAbsoluteSanyoPortA:
                            case SensorID.SerialAbsoluteHiperface:
                            case SensorID.SerialAbsoluteEnDat22:
                            case SensorID.SerialPanasoniIncremental:
                                retVal[0] = true;
                                retVal[1] = true;
                                break;
                        }
                    }
                }
                // If no other socket has already taken the second pin, CA[47] is read as a socket
                // number and that socket's CA[4n] sensor ID is checked. A defined sensor there
                // blocks the second pin only while digital Halls are in use.
                if (!retVal[1])
                {
                    var ca47 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[47]");
                    var sensorInCa47 = (SensorID)PageModel.ToolModel.GetBestParamValueAsInteger(String.Format("CA[4{0}]", ca47));
                    if (sensorInCa47 != SensorID.Undefined
                        && GenericModel.UseDigitalHalls)
                    {
                        retVal[1] = true;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Get the first free pin from the GetIllegalPins() results
        /// </summary>
        public PinSelection GetFirstLegalPin(bool[] illegalPins, bool forDirection = false)
        {
            // Stays NC when all three pins are blocked.
            var retVal = PinSelection.NC; // default = no pins available
            for (int i = 0; i < 3; i++)
            {
                // Index i maps to (PinSelection)(i + 1), and illegalPins needs at least three
                // entries. With forDirection set, the pin already used by PWMPin is also skipped,
                // so for {true, false, false} with PWMPin equal to (PinSelection)2 the result is
                // (PinSelection)3.
                if (!illegalPins[i] && 
                    !(forDirection && PWMPin == (PinSelection)(i + 1)))
                {
                    retVal = (PinSelection)(i + 1);
                    break;
                }
            }
            return retVal;
        }

        #endregion Parameters

        #region Functions

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            // Computed up front but used only by the defaults branch, to choose the first pin no
            // other socket blocks.
            var illegalPins = GetIllegalPins();
            // Loaded before either branch sets PWMPin, because the PWMPin setter merges into this
            // word and sends it whole.
            _ca100 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[100]");
            if (initDefaults)
            {
                // Default glitch filter of 500, which PulseWidth reports as floor(2e9 / 500) =
                // 4,000,000.
                GlitchFilter = 0.5e3;
                PWMPin = GetFirstLegalPin(illegalPins);
            }
            else
            {
                // Setting PulseWidth recomputes GlitchFilter from CA[51], the same parameter that
                // SensorSpecificAfterSave writes.
                PulseWidth = PageModel.ToolModel.GetBestParamValueAsInteger("CA[51]");

                int pwmPin = 0;
                // Extracts the pin from the cached word using the same arguments the PWMPin setter
                // uses to store it.
                ModelUtils.SetBits(2, _ca100, 0, ref pwmPin);
                // When the stored pin equals the current one the setter would raise nothing, so a
                // change notification is sent by hand to refresh bindings.
                if (PWMPin == (PinSelection)pwmPin)
                {
                    // force refresh
                    OnPropertyChanged("PWMPin", false);
                }
                else
                {
                    PWMPin = (PinSelection)pwmPin;
                }
            }

            // Reference units follow the generic model's injection-point units only when creating
            // defaults while this sensor is the direct reference. In every other case CA[101] is
            // used.
            if (initDefaults 
                && GenericModel.DirectReferenceSensorID == SensorID.PWMDutyCyclePortA)
            {
                ReferenceUnits = GenericModel.PWMReferenceUnitsByInjectionPoint;
            }
            else
            {
                ReferenceUnits = (PWMReferenceUnits)PageModel.ToolModel.GetBestParamValueAsInteger("CA[101]");
            }
            
            // An integer from CA[101] that is not a defined PWMReferenceUnits value falls back to
            // Velocity. The fallback goes through the setter, so it is reported as CA[101].
            if (!Enum.IsDefined(typeof(PWMReferenceUnits), ReferenceUnits))
            {
                ReferenceUnits = PWMReferenceUnits.Velocity;
            }
            // Inverse of the setters' thousandths scaling: a stored 250 gives 0.25.
            MinimumDutyCycle = PageModel.ToolModel.GetBestParamValueAsInteger("CA[103]") / (float) 1000;
            MaximumDutyCycle = PageModel.ToolModel.GetBestParamValueAsInteger("CA[104]") / (float) 1000;
            MinimumDutyCycleValueVelocity = PageModel.ToolModel.GetBestParamValueAsInteger("CA[105]");
            MaximumDutyCycleValueVelocity = PageModel.ToolModel.GetBestParamValueAsInteger("CA[106]");
            DeadBandVelocity = PageModel.ToolModel.GetBestParamValueAsInteger("CA[107]");
            FrequencyLimit = PageModel.ToolModel.GetBestParamValueAsInteger("CA[102]");

            // CA[109] is read only when there is no drive, the drive is disconnected, or its
            // firmware is at or above ErrorBitMaskFirmwareVersion. Otherwise the invalid-frequency
            // value keeps whatever it held before.
            if (PageModel.ToolModel.SelectedDrive == null
                || !PageModel.ToolModel.SelectedDrive.Connected
                || PageModel.ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.ErrorBitMaskFirmwareVersion)
            {
                ValueAtInvalidFrequencyVelocity = PageModel.ToolModel.GetBestParamValueAsInteger("CA[109]");
            }
            // The type is set before the frequency and second parameter, so any low-pass defaults
            // pushed by the type setter are then overwritten by the stored KV[96] and KV[97].
            InputFilterType = (InputFilterType)PageModel.ToolModel.GetBestParamValueAsInteger("KV[100]");
            InputFilterFrequency = PageModel.ToolModel.GetBestParamValueAsFloat("KV[96]");
            InputFilterSecondParam = PageModel.ToolModel.GetBestParamValueAsFloat("KV[97]");
        }

        protected override void SensorSpecificAfterSave()
        {
            // Writes the pulse width to CA[51] and records the name; the port A
            // pulse-and-direction sensor uses the same parameter.
            SavePulseWidth("CA[51]");
        }

        protected override void RegisterGenericModelEvents()
        {
            // Each subscription here is mirrored in UnregisterGenericModelEvents, and the two
            // lists must stay matched so no handler is left attached to the generic model.
            base.RegisterGenericModelEvents();

            GenericModel.DriveUpdated += GenericModel_DriveUpdated;
            // These four events share OtherSensorChanged, which raises a change under the name
            // OtherSensor rather than under a property of this class.
            GenericModel.SocketSensorChanged += OtherSensorChanged;
            GenericModel.CommutationSocketChanged += OtherSensorChanged;
            GenericModel.GantryConnectedPortChanged += OtherSensorChanged;
            GenericModel.DigitalHallsChanged += OtherSensorChanged;
            GenericModel.PWMReferenceUnitsByInjectionPointChanged += GenericModel_PWMReferenceUnitsByInjectionPointChanged;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();
            GenericModel.DriveUpdated -= GenericModel_DriveUpdated;
            GenericModel.SocketSensorChanged -= OtherSensorChanged;
            GenericModel.CommutationSocketChanged -= OtherSensorChanged;
            GenericModel.GantryConnectedPortChanged -= OtherSensorChanged;
            GenericModel.DigitalHallsChanged -= OtherSensorChanged;
            GenericModel.PWMReferenceUnitsByInjectionPointChanged -= GenericModel_PWMReferenceUnitsByInjectionPointChanged;
        }

        private void OtherSensorChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("OtherSensor", false);
        }

        private void GenericModel_DriveUpdated(object sender, EventArgs e)
        {
            // Keeps the previous DriveVersion when no drive is selected.
            if (PageModel.ToolModel.SelectedDrive != null)
            {
                DriveVersion = PageModel.ToolModel.SelectedDrive.FirmwareMainVersion;
            }
        }

        private void GenericModel_PWMReferenceUnitsByInjectionPointChanged(object sender, EventArgs e)
        {
            // Ignores injection-point unit changes unless this sensor is the direct reference
            // source.
            if(GenericModel.DirectReferenceSensorID == SensorID.PWMDutyCyclePortA)
            {
                ReferenceUnits = GenericModel.PWMReferenceUnitsByInjectionPoint;
            }
        }

        public Version DriveVersion
        {
            get { return _driveVersion; }
            set
            {
                if (_driveVersion != value)
                {
                    _driveVersion = value;
                    OnPropertyChanged("DriveVersion", true);
                }
            }
        }

        public override bool SupportedByDriveVersion
        {
            get
            {
                // True when there is no drive or the drive is disconnected. Otherwise it compares
                // the DriveVersion cached by DriveUpdated, not the drive's live version, against
                // PWMDutyCyclePortAFirmwareVersion.
                return (PageModel.ToolModel.SelectedDrive == null
                    || !PageModel.ToolModel.SelectedDrive.Connected
                    || DriveVersion >= NotationConventions.PWMDutyCycleFirmwareVersion);
            }
        }

        private void OnMinimumDutyCycleValueChanged()
        {
            // Always sends the raw integer, whichever unit view was set.
            OnParameterChanged("CA[105]", MinimumDutyCycleValueVelocity);
            OnPropertyChanged("MinimumDutyCycleValueVelocity", true);
            OnPropertyChanged("MinimumDutyCycleValueCurrent", true);
        }

        private void OnMaximumDutyCycleValueChanged()
        {
            OnParameterChanged("CA[106]", MaximumDutyCycleValueVelocity);
            OnPropertyChanged("MaximumDutyCycleValueVelocity", true);
            OnPropertyChanged("MaximumDutyCycleValueCurrent", true);
        }

        private void OnDeadBandChanged()
        {
            OnParameterChanged("CA[107]", DeadBandVelocity);
            OnPropertyChanged("DeadBandVelocity", true);
            OnPropertyChanged("DeadBandCurrent", true);
        }

        private void OnValueAtInvalidFrequencyChanged()
        {
            OnParameterChanged("CA[109]", ValueAtInvalidFrequencyVelocity);
            OnPropertyChanged("ValueAtInvalidFrequencyVelocity", true);
            OnPropertyChanged("ValueAtInvalidFrequencyCurrent", true);
        }

        #endregion Functions
    }
}
