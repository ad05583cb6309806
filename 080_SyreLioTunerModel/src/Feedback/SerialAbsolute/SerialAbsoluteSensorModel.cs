/*
 * Models a serial absolute feedback sensor as bindable properties mapped to drive CA parameters.
 * Init runs through SensorSpecificAfterInit, which reads CA[8] and CA[58]-CA[62] and applies
 * communication settings, the error mask, the CA[60] bits and the resolutions. It then applies
 * either TS-based defaults or the stored CA[95], then the absolute offset, and finally the
 * SerialAbsoluteAfterInit hook. Save runs through SensorSpecificAfterSave, which writes the
 * matching parameters, records each name in _paramsNames and ends with SerialAbsoluteAfterSave.
 * Setters cascade: resolution changes re-derive the SW resolution, mask limit, counts and FIR
 * window, while clock and polling changes reset the input filter and communication time.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using System;
    using System.Windows.Forms;
    using Common.Logging;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.Base.Utils;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.Core.UI.DynamicProperty;
    using SyreLio.Tuner.Model.Commutation;
    using SyreLio.Tuner.Model.Properties;


    public class SerialAbsoluteSensorModel : SensorBaseModel
    {
        /// <summary>
        /// Default communication times written by UpdateCA95. The low value also serves as the TS
        /// threshold in SetDefaultsByTS.
        /// </summary>
        protected const int DEFAULT_HIGH_COMMUNICATION = 79;
        protected const int DEFAULT_LOW_COMMUNICATION = 60;
        private static readonly ILog log = LogManager.GetLogger(typeof(SerialAbsoluteSensorModel));

        /// <summary>
        ///     Raw Hardware sensor resolution
        /// </summary>
        private int _hwSensorResolution;

        /// <summary>
        ///     SW sensor resolution
        /// </summary>
        private int _swSensorResolution;

        /// <summary>
        /// Current upper limit for HighBitsMask, recomputed by UpdateResolutionMask. An oversized
        /// mask is lowered only when this limit changes.
        /// </summary>
        protected HighBitsMask MaxBitsMask = HighBitsMask.F8;

        /// <summary>
        ///     Input Filter
        /// </summary>
        private int _inputFilter;

        /// <summary>
        ///     Clock Frequency
        /// </summary>
        private ClockFrequency _clockFrequency;

        /// <summary>
        ///     Masked High Bits
        /// </summary>
        private HighBitsMask _highBitsMask;

        /// <summary>
        ///     Communication Time
        /// </summary>
        private int _communicationTime;

        /// <summary>
        ///     Data Polling
        /// </summary>
        private SerialDataPolling _dataPolling;

        /// <summary>
        /// The drive firmware version
        /// </summary>
        private Version _driveVersion;

        /// <summary>
        ///     rotary Multiturn Resolution
        /// </summary>
        private int _rotaryMultiturnResolution;

        /// <summary>
        ///     Error bitwise mask
        /// </summary>
        private int _errorBitMask;

        /// <summary>
        /// Absolute position offset
        /// </summary>
        private int _absolutePositionOffset;


        protected SerialAbsoluteSensorModel(SensorID sensorID) : base(sensorID)
        {
        }

        /// <summary>
        ///     Gets or sets the Hardware sensor resolution.
        ///     also update countPerRevolution Value since the relationship from hwSensorResolution and SwSensorResolution
        /// </summary>
        public int HwSensorResolution
        {
            get
            {
                return this._hwSensorResolution;
            }

            set
            {
                if (value != this._hwSensorResolution)
                {
                    this._hwSensorResolution = value;
                    // FixSwResolution runs first so SW follows the new width before the mask limit
                    // (HW minus SW on linear axes) and the counts are derived. For example, HW 36
                    // on a rotary commutation sensor gives SW 30.
                    FixSwResolution();
                    UpdateResolutionMask();
                    CalculateCountsPerRevolution();
                    FixSensorFilter();
                    this.OnPropertyChanged("HwSensorResolution", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the SW sensor resolution.
        /// </summary>
        public int SwSensorResolution
        {
            get
            {
                return this._swSensorResolution;
            }

            set
            {
                if (value != this._swSensorResolution)
                {
                    this._swSensorResolution = value;
                    // Counts depend on CA61, which is derived from SW, so they are recomputed
                    // here.
                    CalculateCountsPerRevolution();
                    this.OnPropertyChanged("SwSensorResolution", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Input Filter.
        /// </summary>
        public virtual int InputFilter
        {
            get
            {
                return this._inputFilter;
            }
            
            set
            {
                if (value != this._inputFilter)
                {
                    this._inputFilter = value;
                    this.OnPropertyChanged("InputFilter", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Clock Frequency.
        /// </summary>
        public ClockFrequency ClockFrequency
        {
            get
            {
                return this._clockFrequency;
            }

            set
            {
                if (value != this._clockFrequency)
                {
                    this._clockFrequency = value;
                    // When OnInit is true only the value is stored. Otherwise the input filter is
                    // derived from the clock and the communication time is reset through
                    // UpdateCA95.
                    if (!this.OnInit)
                    {
                        // SSI port A and SerialExclusive3 use a filter of 120 at any clock. SSI
                        // also reapplies the TS-based polling defaults.
                        if (this.SensorID == SensorID.SerialAbsoluteSSIPortA || this.SensorID == SensorID.SerialExclusive3)
                        {
                            this.InputFilter = 120;
                            if (this.SensorID == SensorID.SerialAbsoluteSSIPortA)
                            {
                                //ssi
                                SetDefaultsByTS();
                            }
                        }
                        else
                        {
                            // Slower clocks get longer filters: F1250 gives 440, F2500 gives 240,
                            // F4000 gives 80, and anything else gives 120.
                            switch (_clockFrequency)
                            {
                                case ClockFrequency.F1250:
                                    this.InputFilter = 440;
                                    break;
                                case ClockFrequency.F2500:
                                    this.InputFilter = 240;
                                    break;
                                case ClockFrequency.F4000:
                                    this.InputFilter = 80;
                                    break;
                                default:
                                    this.InputFilter = 120;
                                    break;
                            }
                        }

                        this.UpdateCA95();
                    }

                    this.OnPropertyChanged("ClockFrequency", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Masked High Bits.
        /// </summary>
        public HighBitsMask HighBitsMask
        {
            get
            {
                return this._highBitsMask;
            }

            set
            {
                if (value != this._highBitsMask)
                {
                    this._highBitsMask = value;
                    UpdateResolutionMask();
                    this.OnPropertyChanged("HighBitsMask", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Communication Time.
        /// </summary>
        public int CommunicationTime
        {
            get
            {
                return this._communicationTime;
            }

            set
            {
                // The value is clamped to the TS window before the comparison, so the stored
                // number can differ from the one given.
                int val = GetCommunicationTimeInRange(value);
                if (val != this._communicationTime)
                {
                    this._communicationTime = val;
                    this.OnPropertyChanged("CommunicationTime", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Data Polling.
        /// </summary>
        public SerialDataPolling DataPolling
        {
            get
            {
                return this._dataPolling;
            }

            set
            {
                if (value != this._dataPolling)
                {
                    this._dataPolling = value;
                    // The allowed communication-time window depends on the polling mode, so the
                    // time is reset to its clock-based default.
                    UpdateCA95();
                    this.OnPropertyChanged("DataPolling", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the drive firmware version.
        /// </summary>
        public Version DriveVersion
        {
            get
            {
                return this._driveVersion;
            }

            set
            {
                if (this._driveVersion != value)
                {
                    this._driveVersion = value;
                    this.OnPropertyChanged("DriveVersion", true);
                }
            }
        }

        /// <summary>
        ///     Gets or sets CA[61], derived from the HW and SW sensor resolutions.
        /// </summary>
        public int CA61
        {
            get
            {
                int caResolution;

                // Only a known version below the sine-sweep firmware uses plain HW minus SW. A
                // null version takes the newer formulas.
                if (this.DriveVersion != null && this.DriveVersion < NotationConventions.SineSweepUnitsFirmwareVersion)
                {
                    caResolution = this.HwSensorResolution - this.SwSensorResolution;
                }
                else if (this.IsLinear)
                {
                    caResolution = this.HwSensorResolution - this.SwSensorResolution - (int)this.HighBitsMask;
                }
                else
                {
                    // On rotary axes, reading CA61 may first show the total-bits dialog, which can
                    // change the SW or the mask used below.
                    if (this.NeedCheckSoftwareResolution)
                    {
                        CheckSoftwareResolutionForRotaryMotors();
                    }

                    // Only masked bits beyond the multiturn bits reduce the shift. HW 23, SW 20,
                    // mask 4 and multiturn 2 give 23-20-2 = 1. Results below 0 become 0.
                    caResolution = this.HwSensorResolution - this.SwSensorResolution - Math.Max((int)this.HighBitsMask - this.RotaryMultiturnResolution, 0);
                }

                return Math.Max(caResolution, 0);
            }

            set
            {
                int swResolution;

                if (this.DriveVersion != null && this.DriveVersion < NotationConventions.SineSweepUnitsFirmwareVersion)
                {
                    swResolution = this.HwSensorResolution - value;
                }
                else
                {
                    // Inverse of the getter: HW 23, value 1, mask 4 and multiturn 2 give SW 20.
                    // Linear axes also land here; their multiturn reads as 0, so the full mask is
                    // subtracted, matching the getter.
                    swResolution = this.HwSensorResolution - value - Math.Max((int)this.HighBitsMask - this.RotaryMultiturnResolution, 0);
                }

                // SW is capped at 30 bits for a rotary commutation sensor and at 32 otherwise.
                this.SwSensorResolution = Math.Min(swResolution, (!this.IsCommutationSensor() || this.IsLinear) ? 32 : 30);
            }
        }

        /// <summary>
        ///     Gets the INPUT FILTER (CA[35]).
        /// </summary>
        public int CA35
        {
            get
            {
                return SensorUtils.ConvertFromInputFilter(this.InputFilter);
            }

            set
            {
                this.InputFilter = SensorUtils.ConvertToInputFilter(value);
            }
        }

        /// <summary>
        ///     Gets the Frequency of internal Clock used by the sensor CA[36]
        /// </summary>
        public int CA36
        {
            get
            {
                return this.GetCA36FromClockFrequency();
            }

            set
            {
                this.SetClockFrequencyFromCA36(value);
            }
        }

        /// <summary>
        ///     Gets or sets the rotary Multiturn Resolution.
        /// </summary>
        public int RotaryMultiturnResolution
        {
            get
            {
                // Linear axes always read 0, whatever is stored.
                return this.IsLinear ? 0 : this._rotaryMultiturnResolution;
            }

            set
            {
                // Linear axes store 0. A change re-derives the high-bits limit, which on rotary
                // axes comes from these bits.
                int rotaryMultiturnResolution = this.IsLinear ? 0 : value;
                if (rotaryMultiturnResolution != this._rotaryMultiturnResolution)
                {
                    this._rotaryMultiturnResolution = rotaryMultiturnResolution;
                    this.UpdateResolutionMask();
                    this.OnPropertyChanged("RotaryMultiturnResolution", true);
                }

                
            }
        }

        public int ErrorBitMask
        {
            get
            {
                return this._errorBitMask;
            }

            set
            {
                // Negatives collapse to -1, then only the low 16 bits are kept: -5 gives 0xFFFF
                // and 0x12345 gives 0x2345.
                int bitWiseMask = Math.Max(value, -1);
                bitWiseMask = bitWiseMask & 0xffff;

                if (bitWiseMask != this._errorBitMask)
                {
                    this._errorBitMask = bitWiseMask;
                    this.OnPropertyChanged("ErrorBitMask", true);
                }
            }
        }

        public virtual bool SupportErrorBitwiseMask
        {
            get
            {
                // True with no page, no selected drive or an offline drive. Only a connected drive
                // is checked against the firmware threshold. Single-error-bit sensors override
                // this.
                return this.PageModel == null
                           || this.PageModel.ToolModel.SelectedDrive == null
                           || !this.PageModel.ToolModel.SelectedDrive.Connected
                           || this.DriveVersion >= NotationConventions.ErrorBitMaskFirmwareVersion;
            }
        }
        
        /// <summary>
        /// Absolute position offset
        /// </summary>
        public int AbsolutePositionOffset
        {
            get
            {
                 return _absolutePositionOffset;
            }

            set
            {
                if (_absolutePositionOffset != value)
                {
                    _absolutePositionOffset = value;
                    // Every change is pushed through SaveAbsolutePositionOffset before the
                    // notification.
                    this.SaveAbsolutePositionOffset(_absolutePositionOffset);
                    OnPropertyChanged("AbsolutePositionOffset", true);
                }
            }
        }

        protected int GetCA36FromClockFrequency()
        {
            // CA[36] holds the enum's underlying value multiplied by 10000.
            return (int)this.ClockFrequency * 10000;
        }

        protected virtual void SetClockFrequencyFromCA36(int value)
        {
            // Only a value within 0.1 of 1250 after dividing by 10000, such as 12,500,000, selects
            // F1250. Every other value, including 50,000,000, gives F2500.
            this.ClockFrequency = MathUtils.AlmostEqual((value / 10000.0), 1250, 0.1) ? ClockFrequency.F1250
                                                                                      : ClockFrequency.F2500;
        }

        protected override void OnTSChanged()
        {
            base.OnTSChanged();
            // Polling mode and communication time depend on TS, so they are recomputed after the
            // base handling.
            this.SetDefaultsByTS();
        }

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            if (PageModel == null)
            {
                // Without a page there are no parameters to read, and the SerialAbsoluteAfterInit
                // hook is skipped as well.
                return;
            }
            try
            {
                var ca8 = 0;
                var ca58 = 0;
                var ca59 = 0;
                var ca60 = 0;
                var ca61 = 0;
                var ca62 = 0;
                ca8 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[8]");
                ca58 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[58]");
                ca59 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[59]");
                ca60 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[60]");
                ca61 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[61]");
                ca62 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[62]");
                this.SetCommunicationParameters(initDefaults);
                this.SetErrorBitMask(ca8);
                // CA[60] sets DataPolling before CommunicationTime is loaded below, because the
                // allowed time window depends on the polling mode.
                this.SetSensorConfiguration(ca60);
                // Resolutions are applied last among the loaded values. The HW setter also sets
                // the FIR window, which the defaults branch reapplies.
                this.SetResolutions(ca58, ca59, ca61, ca62);
                
                if (initDefaults)
                {
                    SetDefaultsByTS();
                    FixSensorFilter();
                }
                else
                {
                    int caDataPollingValue = PageModel.ToolModel.GetBestParamValueAsInteger("CA[95]");
                    // A CA[95] of 0 is treated as unset and replaced by the clock-based default.
                    if (caDataPollingValue != 0)
                    {
                        this.CommunicationTime = caDataPollingValue;
                    }
                    else
                    {
                        UpdateCA95();
                    }
                }

                SetAbsolutePositionOffset(initDefaults);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. The hook below still runs with whatever
                // values were applied before the failure.
                log.Error("Exception in init", ex);
            }

            this.SerialAbsoluteAfterInit(initDefaults);
        }

        private void SetAbsolutePositionOffset(bool InitDefaults)
        {
            //incremental lorvolin have no offset
            if (!InitDefaults && this.SensorID != SensorID.SerialPanasoniIncremental && this.Socket != null)
            {
                // The offset parameter index is 9 followed by the socket number, so a socket
                // number of 1 reads CA[91].
                string paramName = string.Format("CA[9{0}]", (int)this.Socket.SocketNum);
                this.AbsolutePositionOffset = PageModel.ToolModel.GetBestParamValueAsInteger(paramName);
            }
            else
            {
                this.AbsolutePositionOffset = 0;

                // The setter saves only on a change, so defaults save 0 explicitly even when the
                // offset was already 0. The other fallback leaves the drive value untouched.
                if (InitDefaults)
                {
                    this.SaveAbsolutePositionOffset(this.AbsolutePositionOffset);
                }
            }
        }

        protected virtual void SetCommunicationParameters(bool initDefaults)
        {
            if (initDefaults)
            {
                // The clock is set first, so the explicit filter of 240 wins over any filter the
                // clock setter derived.
                this.ClockFrequency = ClockFrequency.F2500;
                this.InputFilter = 240;
            }
            else
            {
                // CA35 is applied before CA36. If the clock setter runs outside init and the clock
                // changes, the filter it derives replaces the loaded one.
                this.CA35 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[35]");
                this.CA36 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[36]");
            }
        }

        public void SetDefaultsByTS()
        {
            // TS below 60 polls every second TS, and 60 to 99 asks the overridable hook. At 100
            // and above it polls every TS unless the clock is F0312.
            if (TS < DEFAULT_LOW_COMMUNICATION)
            {
                this.DataPolling = SerialDataPolling.EveryTwoTS;
            }
            else if (TS < 100)
            {
                this.DataPolling = this.GetDataPollingForTSBetween100And60();
            }

            else if (this.ClockFrequency == ClockFrequency.F0312)
            {
                this.DataPolling = SerialDataPolling.EveryTwoTS;
            }
            else
            {
                this.DataPolling = SerialDataPolling.EveryTS;
            }
            // Called again because the DataPolling setter resets the time only when the mode
            // actually changes.
            UpdateCA95();
        } 

        /// <summary>
        ///     Limit FIR filter sample window size to 4 in case of hwSensorResolution is smaller than 15 bits
        /// </summary>
        protected void FixSensorFilter()
        {
            // At 15 bits and above the FIR filter is disabled.
            if (this.HwSensorResolution < 15)
            {
                this.FIRFilterWindowSize = SocketFilterWindowSize.F4;
            }
            else
            {
                this.FIRFilterWindowSize = SocketFilterWindowSize.Disabled;
            }
        }

        /// <summary>
        /// Get Data Polling for TS between 100 And 60
        /// </summary>
        /// <returns>Serial Data Polling</returns>
        protected virtual SerialDataPolling GetDataPollingForTSBetween100And60()
        {
            return SerialDataPolling.EveryTS;
        }

        /// <summary>
        /// serial absolute sensor specific after init
        /// </summary>
        /// <param name="initDefaults">is default initialization</param>
        protected virtual void SerialAbsoluteAfterInit(bool initDefaults)
        {
        }

        protected virtual void SetErrorBitMask(int ca8)
        {
            if (this.SupportErrorBitwiseMask)
            {
                this.ErrorBitMask = ca8;
            }
            else
            {
                // Without bitwise support, any nonzero CA[8] becomes 1.
                this.ErrorBitMask = ca8 == 0 ? 0 : 1;
            }
        }

        protected virtual void SetResolutions(int ca58, int ca59, int ca61, int ca62)
        {
            // Multiturn values outside 0-16 become 0. Multiturn, HW width and mask are set before
            // CA61 because the CA61 setter derives SW from all three.
            this.RotaryMultiturnResolution = ca62 < 0 || ca62 > 16 ? 0 : ca62;
            this.SetHwSensorResolution(ca59);
            // ca58 is used only if it is a defined HighBitsMask value; otherwise the mask value is
            // 0.
            this.HighBitsMask = (HighBitsMask)(EnumHelper.IsValidValue(typeof(HighBitsMask), ca58) ? ca58 : 0);
            this.CA61 = ca61;
            // The mask limit and counts are recomputed once the CA61-derived SW is in place.
            this.UpdateResolutionMask();
            this.CalculateCountsPerRevolution();
        }

        /// <summary>
        ///     Load countPerRevolution Value from CAs
        /// </summary>
        protected override void LoadCountsPerRevolutionValue()
        {
            CalculateCountsPerRevolution();
        }


        protected virtual void SetHwSensorResolution(int ca59)
        {
            // Widths are clamped to 8-36, so 40 loads as 36 and 5 loads as 8.
            this.HwSensorResolution = ca59 < 8 ? 8 : ca59 > 36 ? 36 : ca59;
        }

        private void SetSensorConfiguration(int ca60)
        {
            // A set bit 3 of CA[60] means polling every TS.
            this.DataPolling = ModelUtils.GetBit(ca60, 3) ? SerialDataPolling.EveryTS : SerialDataPolling.EveryTwoTS;
            this.SetSensorSpecificConfiguration(ca60);
        }

        protected virtual void SetSensorSpecificConfiguration(int ca60)
        {
        }

        protected virtual void CalculateCountsPerRevolution()
        {
            // The result is 2 to the power of HW minus CA61, so HW 20 with CA61 3 gives 131072.
            // Reading CA61 may show the rotary total-bits dialog.
            this.CountsPerRevolution = (int)Math.Pow(2, this.HwSensorResolution - this.CA61);
        }

        protected override void SensorSpecificAfterSave()
        {
            //update CA[95] (dataPolling) only in fw version supports it
            if (this.PageModel != null && this.SupportSerialDataPolling())
            {
                this.PageModel.SafelyUpdateParamByFullName("CA[95]", this.CommunicationTime);
                this._paramsNames.Add("CA[95]");
            }
            this.PageModel.SafelyUpdateParamByFullName("CA[8]", this.ErrorBitMask);
            this._paramsNames.Add("CA[8]");

            // Written after CA[8] in this order: communication settings, resolutions, then CA[60],
            // with the subclass hook last.
            this.SaveCommunicationParameters();
            this.SaveResolutions();
            this.SaveSensorConfiguration();
            this.SerialAbsoluteAfterSave();
        }

        protected virtual void SaveResolutions()
        {
            // CA61 is read first. On rotary axes this can run the total-bits dialog, and any SW or
            // mask it changes is what the following writes save.
            this.PageModel.SafelyUpdateParamByFullName("CA[61]", this.CA61);
            this._paramsNames.Add("CA[61]");

            this.PageModel.SafelyUpdateParamByFullName("CA[62]", this.RotaryMultiturnResolution);
            this._paramsNames.Add("CA[62]");

            this.PageModel.SafelyUpdateParamByFullName("CA[58]", (int)this.HighBitsMask);
            this._paramsNames.Add("CA[58]");

            this.PageModel.SafelyUpdateParamByFullName("CA[59]", this.HwSensorResolution);
            this._paramsNames.Add("CA[59]");
        }

        private void SaveSensorConfiguration()
        {
            // Starts from the drive's current CA[60], so bits this model does not own are kept.
            // Only bit 3 and the subclass bits change.
            var caSensorConfigValue = this.PageModel.ToolModel.GetBestParamValueAsInteger("CA[60]");

            if (this.DataPolling == SerialDataPolling.EveryTS)
            {
                ModelUtils.SetBit(ref caSensorConfigValue, 3);
            }
            else
            {
                ModelUtils.ClearBit(ref caSensorConfigValue, 3);
            }

            this.DataPolling = ModelUtils.GetBit(caSensorConfigValue, 3) ? SerialDataPolling.EveryTS : SerialDataPolling.EveryTwoTS;
            this.SaveSensorSpecificConfiguration(ref caSensorConfigValue);
            this.PageModel.SafelyUpdateParamByFullName("CA[60]", caSensorConfigValue);
            this._paramsNames.Add("CA[60]");
        }

        protected virtual void SaveSensorSpecificConfiguration(ref int ca60)
        {
        }

        protected virtual void SerialAbsoluteAfterSave()
        {
        }

        protected virtual void SaveCommunicationParameters()
        {
            this.PageModel.SafelyUpdateParamByFullName("CA[35]", this.CA35);
            this._paramsNames.Add("CA[35]");

            this.PageModel.SafelyUpdateParamByFullName("CA[36]", this.CA36);
            this._paramsNames.Add("CA[36]");
        }

        /// <summary>
        ///     Fix value according to the TS
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        /// <returns>
        ///     <see cref="int" />.
        /// </returns>
        private int GetCommunicationTimeInRange(int value)
        {
            // The lower bound is 30 and the upper bound is TS times the polling factor minus 7,
            // applied last. TS 50 with EveryTwoTS caps at 93, so 20 gives 30 and 120 gives 93. If
            // the cap is below 30, the cap wins.
            var caCommunicationValMin = Math.Max(value, 30);
            int dataPollingValue = this.DataPolling == SerialDataPolling.EveryTwoTS ? 2 : 1;
            var caCommunicationValMax = (this.TS * dataPollingValue) - 7;

            return Math.Min(caCommunicationValMax, caCommunicationValMin);
        }

        /// <summary>
        /// Set by UpdateResolutionMask on every resolution change and cleared when the total-bits
        /// dialog is closed. The CA61 getter reads it on rotary axes.
        /// </summary>
        public bool NeedCheckSoftwareResolution { get; set; }

        /// <summary>
        /// Updates the resolution mask.
        /// </summary>
        protected void UpdateResolutionMask()
        {
            // A known version below the sine-sweep firmware has no mask handling, so nothing is
            // recomputed.
            if (this.DriveVersion != null && this.DriveVersion < NotationConventions.SineSweepUnitsFirmwareVersion)
            {
                return;
            }

            this.NeedCheckSoftwareResolution = true; // when ever we changing resolutions, we need to check again if illegal values

            HighBitsMask maxMask;
            if (this.IsLinear)
            {
                // Linear axes can mask at most the bits dropped between HW and SW, and rotary axes
                // at most their multiturn bits. Both limits are capped at F8.
                maxMask = (HighBitsMask)Math.Min(this.HwSensorResolution - this.SwSensorResolution, (int)HighBitsMask.F8);
            }
            else
            {
                maxMask = (HighBitsMask)Math.Min(this.RotaryMultiturnResolution, (int)HighBitsMask.F8);
            }

            // The mask is lowered only when the limit changes. The nested HighBitsMask set calls
            // back here but stops, because the limit is already stored.
            if (maxMask != MaxBitsMask)
            {
                this.MaxBitsMask = maxMask;
                if ((int)this.HighBitsMask > (int)maxMask)
                {
                    this.HighBitsMask = maxMask;
                    if (!IsLinear)
                    {
                        CalculateCountsPerRevolution();
                    }
                }
            }
            
        }

        protected void FixSwResolution()
        {
            // SW follows HW, capped at 30 bits for rotary commutation sensors and at 32 otherwise.
            this.SwSensorResolution = Math.Min(this.HwSensorResolution, (!this.IsCommutationSensor() || this.IsLinear) ? 32 : 30);
        }

        /// <summary>
        /// Checks the software resolution for rotary motors.
        /// </summary>
        protected void CheckSoftwareResolutionForRotaryMotors()
        {
            try
            {
                // No dialog is shown while the tool is hidden or another page is active. The flag
                // stays set, so the check repeats on a later CA61 read.
                if (!this.PageModel.ToolModel.Visible || !this.PageModel.IsCurrentPage)
                {
                    return; // dont show if no in use or tuner in inactive form
                }

                // Total bits read are SW plus multiturn minus masked bits, with up to 32 allowed.
                // SW 30, multiturn 12 and mask 4 give 38, so the offered SW is 32+4-12 = 24 and
                // the offered mask is 30+12-32 = 10.
                var caBitwiseMask = this.SwSensorResolution + this.RotaryMultiturnResolution - (int)this.HighBitsMask;
                if (caBitwiseMask <= 32)
                {
                    return;
                }

                var newSwResolution = 32 + (int)this.HighBitsMask - this.RotaryMultiturnResolution;
                var newMaskedBits = this.SwSensorResolution + this.RotaryMultiturnResolution - 32;

                string message = string.Format(Resources.InvalidTotalReadBitsNumberMessage,
                                               StringHelper.ToString(caBitwiseMask),
                                               StringHelper.ToString(this.SwSensorResolution),
                                               StringHelper.ToString(this.RotaryMultiturnResolution),
                                               StringHelper.ToString((int)HighBitsMask),
                                               StringHelper.ToString(newSwResolution));

                // The mask option is offered only if the proposed mask fits the limit. On rotary
                // axes that limit is the multiturn count, capped at F8's value.
                int maxMaskedBits = this.HwSensorResolution - this.SwSensorResolution;
                if (!this.IsLinear)
                {
                    maxMaskedBits = Math.Max(0, this.RotaryMultiturnResolution);
                }

                maxMaskedBits = Math.Min(maxMaskedBits, (int)HighBitsMask.F8);

                DialogButtonModel[] dialogItems;

                if (newMaskedBits <= maxMaskedBits)
                {
                    message += string.Format(Resources.ChangeMaskedHighBits, StringHelper.ToString(newMaskedBits));
                    dialogItems = new[]
                                      {
                                          new DialogButtonModel(Resources.ChangeSW, DialogResult.Yes, true, true, false),
                                          new DialogButtonModel(Resources.ChangeCA58, DialogResult.No),
                                          new DialogButtonModel(Resources.Cancel, DialogResult.Cancel, true, false, true)
                                      };
                }
                else //fix SW and show dialog once suggesting to change sw resolution
                {
                    message += " .";
                    dialogItems = new[]
                                      {
                                          new DialogButtonModel(Resources.ChangeSW, DialogResult.Yes, true, true, false),
                                          new DialogButtonModel(Resources.Cancel, DialogResult.Cancel, true, false, true)
                                      };
                }
               
                var result = MessagePanel.ShowQuestionMessagePanel(Resources.InvalidTotalReadBitsNumberTitle, message, dialogItems);
                // Yes applies the new SW and No the new mask, which sets the check flag again
                // through UpdateResolutionMask. Closing clears the flag, so the dialog is not
                // repeated until a resolution changes.
                switch (result)
                {
                    case DialogResult.Yes:
                        this.SwSensorResolution = newSwResolution;
                        break;
                    case DialogResult.No:  // change masked high bits
                        this.HighBitsMask = (HighBitsMask)newMaskedBits;
                        break;
                    default: // dialog closed
                        this.NeedCheckSoftwareResolution = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception in CheckSoftwareResolutionForRotaryMotors()", ex);
            }
        }

        /// <summary>
        /// Update communication time if client not set it
        /// </summary>
        public virtual void UpdateCA95()
        {
            int suitableCommunicationTime = 0;
            // Relies on the enum's underlying order: F2500 and faster get 60, F0625 up to below
            // F2500 get 79, and slower clocks get 120. The CommunicationTime setter then clamps to
            // the TS window.
            if (this.ClockFrequency >= ClockFrequency.F2500)
            {
                suitableCommunicationTime = DEFAULT_LOW_COMMUNICATION;
            }
            else if (this.ClockFrequency >= ClockFrequency.F0625)
            {
                suitableCommunicationTime = DEFAULT_HIGH_COMMUNICATION;
            }
            else
            {
                suitableCommunicationTime = 120;
            }

            this.CommunicationTime = suitableCommunicationTime;
        }

        /// <summary>
        /// gets autophasing for NoHalls feedback
        /// </summary>
        /// <returns></returns>
        protected override AutoPhasingID GetNoHallsCommutationMethod()
        {
            return AutoPhasingID.AbsoluteSerial;
        }

        public bool SupportSerialDataPolling()
        {
            // An unknown firmware version counts as not supporting CA[95].
            return this.DriveVersion != null && this.DriveVersion >= NotationConventions.SerialDataPollingFirmwareVersion;
        }

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();
            // Keeps DriveVersion in step with the selected drive. The unregister override detaches
            // the same handler.
            this.GenericModel.DriveUpdated += this.GenericModel_DriveUpdated;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();
            this.GenericModel.DriveUpdated -= this.GenericModel_DriveUpdated;
        }

        private void GenericModel_DriveUpdated(object sender, EventArgs e)
        {
            // With no drive selected, the previous version is kept.
            if (this.PageModel.ToolModel.SelectedDrive != null)
            {
                this.DriveVersion = this.PageModel.ToolModel.SelectedDrive.FirmwareMainVersion;
            }
        }

    }
}
