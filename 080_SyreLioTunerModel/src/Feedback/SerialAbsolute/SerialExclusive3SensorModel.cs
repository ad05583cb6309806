/*
 * Models an exclusive serial sensor whose settings share the single CA[30] word.
 * SensorSpecificBeforeInit reads CA[30] into _ca30. The init overrides then decode the first clock
 * delay from bits 0 to 3, the clock from bits 4 and 5, the input filter from bits 8 to 14, and the
 * protocol bits from bits 16 to 20, stored minus one. The save overrides write each field back
 * into _ca30, and GenericProtocolAfterSave adds the delay and writes CA[30] once, so the other
 * saves must run before it. Values read from the drive are clamped to fixed ranges.
 */
using System;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model;

namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    public class SerialExclusive3SensorModel : GenericProtocolSerialSensorModel, IClockFrequencyWithDelay
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SerialExclusive3SensorModel));

        private double _firstClockDelay;
        /// <summary>
        /// Working copy of CA[30]: filled before init, edited field by field on save, and sent to
        /// the drive only by GenericProtocolAfterSave.
        /// </summary>
        private int _ca30;

        public SerialExclusive3SensorModel()
            : base(SensorID.SerialExclusive3)
        {
        }

        public double FirstClockDelay
        {
            get { return _firstClockDelay; }
            set
            {
                if (_firstClockDelay != value)
                {
                    _firstClockDelay = value;

                    // limit to clockFrequncy based value and positive
                    _firstClockDelay = Math.Min(value,
                        15.0/SensorUtils.GetClockFrequencyInMH(ClockFrequency));
                    // Clamped to the range 0 to 15 divided by the current clock value, as in the
                    // SSI model; a later clock change does not re-clamp.
                    _firstClockDelay = Math.Max(_firstClockDelay, 0.0);

                    OnPropertyChanged("FirstClockDelay", true);
                }
            }
        }

        public override bool SupportedByDriveVersion
        {
            get
            {
                // With no selected drive, or a disconnected one, the check passes without
                // comparing DriveVersion.
                if (PageModel.ToolModel.SelectedDrive == null || PageModel.ToolModel.SelectedDrive.Connected == false ||
                    DriveVersion >= NotationConventions.SerialExclusive3FirmwareVersion)
                {
                    return true;
                }

                return false;
            }
        }

        protected override void SensorSpecificBeforeInit(bool initDefaults)
        {
            // This read must come before SetCommunicationParameters, GetProtocolBitsParamValue and
            // GenericProtocolAfterInit, because they decode _ca30 rather than reading CA[30].
            _ca30 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[30]");
        }

        protected override void GenericProtocolAfterInit(bool initDefaults)
        {
            // first clock delay
            var ca87 = 0;
            // The four low bits of _ca30 are copied into an otherwise zero value, which is then
            // converted with the current ClockFrequency.
            ModelUtils.SetBits(4, _ca30, 0, ref ca87);
            FirstClockDelay = SensorUtils.GetFirstClockDelay(ca87, ClockFrequency);
        }

        protected override int GetProtocolBitsParamValue()
        {
            var ca34 = 0;
            const int k_prtclBits = 5;

            ModelUtils.SetBits(k_prtclBits, _ca30, 16, ref ca34);
            // The field holds protocol bits minus one: a field value of 23 gives 24, and the five
            // bits cover 1 to 32.
            return ca34 + 1;
        }

        protected override void SetHwSensorResolution(int ca59)
        {
            // Example: a CA[59] of 30 becomes 24, and 4 becomes 8.
            if (ca59 < 8)
            {
                ca59 = 8;
            }
            else if (ca59 > 24)
            {
                ca59 = 24;
            }

            HwSensorResolution = ca59;
        }

        protected override void SetCommunicationParameters(bool initDefaults)
        {
            if (initDefaults)
            {
                InputFilter = 120; // 1 * (120 + 2) = 1 usec
                ClockFrequency = ClockFrequency.F2500; // CA[36] = 25,000,000
            }
            else
            {
                // Outside a reset to defaults, the filter and clock come from _ca30 instead of the
                // base implementation: seven bits at bit 8 give the filter and two bits at bit 4
                // give the clock.
                var ca = 0; // filter

                ModelUtils.SetBits(7, _ca30, 8, ref ca);
                InputFilter = SensorUtils.ConvertToInputFilter(ca);

                ca = 0;
                ModelUtils.SetBits(2, _ca30, 4, ref ca);
                ClockFrequency = SensorUtils.ConvertToSerialExclusiveClockFrequency(ca);
            }
        }

        protected override void SaveCommunicationParameters()
        {
            // input filter
            int filter = SensorUtils.ConvertFromInputFilter(InputFilter);

            // This writes only bits 8 to 14 of _ca30; the drive sees the change when
            // GenericProtocolAfterSave sends CA[30].
            ModelUtils.SetBits(7, filter, 0, ref _ca30, 8);

            //clock
            int clock = SensorUtils.ConvertFromSerialExclusiveClockFrequency(ClockFrequency);

            ModelUtils.SetBits(2, clock, 0, ref _ca30, 4);
        }

        protected override void SaveProtocolBits()
        {
            // prtcl bits
            const int k_prtclBits = 5;
            // Stored minus one, the inverse of GetProtocolBitsParamValue: 24 protocol bits are
            // written as 23.
            ModelUtils.SetBits(k_prtclBits, ProtocolBits - 1, 0, ref _ca30, 16);
        }

        protected override void GenericProtocolAfterSave()
        {
            // first clock
            ModelUtils.SetBits(4, SensorUtils.ConvertFirstClockDelayToBits(FirstClockDelay, ClockFrequency), 0, ref _ca30);

            //save ca30
            PageModel.SafelyUpdateParamByFullName("CA[30]", _ca30);
            // CA[30] is recorded in _paramsNames after the single write of the assembled word.
            _paramsNames.Add("CA[30]");
        }

        protected override void SetErrorBits(int errorBitNumber, int errorBitLogic)
        {
            // Error bit numbers outside -1 to 23 become -1, and logic values other than 0 or 1
            // become 0. The logic is stored as read.
            if (errorBitNumber > 23 || errorBitNumber < -1) // BiSS C modes supports up to 23 bit
            {
                errorBitNumber = -1;
            }
            ErrorBitNumber = errorBitNumber;

            if (errorBitLogic != 0 && errorBitLogic != 1)
            {
                errorBitLogic = 0;
            }
            ErrorBitLogic = (ErrorBitLogicEnum) errorBitLogic;
        }

        protected override void SetProtocolBits(int prtclBits, int positionLSBNumber)
        {
            // Example: a read value of 30 with HwSensorResolution 20 becomes 20. LSB positions
            // outside 0 to 16 fall back to 0 below.
            if (prtclBits > 24 || prtclBits < 8)
            {
                // if value out of ranges - set to HW Resolution
                prtclBits = HwSensorResolution;
            }
            ProtocolBits = prtclBits;

            if (positionLSBNumber > 16 || positionLSBNumber < 0)
            {
                // position LSB limit is 16
                positionLSBNumber = 0;
            }
            PositionLSBNumber = positionLSBNumber;
        }
    }
}
