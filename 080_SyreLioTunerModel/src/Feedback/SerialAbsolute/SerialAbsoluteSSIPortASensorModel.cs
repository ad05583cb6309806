/*
 * Models an SSI sensor on port A on the generic serial protocol base, adding a first clock delay
 * that is read from CA[86] after init and written back to CA[86] after save. CA[36] maps to one of
 * four clock settings. Protocol bits, LSB position and error bits from the drive are forced into
 * fixed ranges. Unlike the BiSS general model, error-bit logic is stored as read, not inverted.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Target.Model;
    using System;

    public class SerialAbsoluteSSIPortASensorModel : GenericProtocolSerialSensorModel, IClockFrequencyWithDelay
    {
        private double _firstClockDelay;
        private int _ca30;

        public SerialAbsoluteSSIPortASensorModel()
            : base(SensorID.SerialAbsoluteSSIPortA)
        { }
        
        public double FirstClockDelay
        {
            get { return _firstClockDelay; }
            set
            {
                if (_firstClockDelay != value)
                {
                    _firstClockDelay = value;

                    // limit to clockFrequncy based value and positive
                    _firstClockDelay = Math.Min(value, 15.0 / SensorUtils.GetClockFrequencyInMH(ClockFrequency));
                    // The delay is held between 0 and 15 divided by the value
                    // GetClockFrequencyInMH gives for the current ClockFrequency. If that gives
                    // 25, a request of 0.9 is stored as 0.6. Changing the clock later does not
                    // re-clamp the delay.
                    _firstClockDelay = Math.Max(_firstClockDelay, 0.0);

                    OnPropertyChanged("FirstClockDelay", true);
                }
            }
        }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            // 25 / 12.5 / 6.25 / 3.12 MHz are supported
            switch (value)
            {
                case 25000000: 
                    ClockFrequency = ClockFrequency.F2500;
                    break;
                case 12500000: 
                    ClockFrequency = ClockFrequency.F1250;
                    break;
                case 6250000: 
                    ClockFrequency = ClockFrequency.F0625;
                    break;
                case 3120000: 
                    ClockFrequency = ClockFrequency.F0312;
                    break;
                // Values outside the four listed rates fall back to F2500.
                default:
                    ClockFrequency = ClockFrequency.F2500;
                    break;
            }
        }

        protected override void SetCommunicationParameters(bool initDefaults)
        {
            if (initDefaults)
            {
                ClockFrequency = ClockFrequency.F2500; // CA[36] = 25,000,000
                InputFilter = 120;
            }
            else
            {
                base.SetCommunicationParameters(initDefaults);
            }
        }

        protected override void GenericProtocolAfterInit(bool initDefaults)
        {
            int CA86 = PageModel.ToolModel.GetBestParamValueAsInteger("CA[86]");

            // CA[86] is converted using the ClockFrequency current at this point, and the setter
            // then clamps the result.
            FirstClockDelay = SensorUtils.GetFirstClockDelay(CA86, ClockFrequency);
        }

        protected override void GenericProtocolAfterSave()
        {
            // The delay is converted with the current ClockFrequency, and CA[86] is recorded in
            // _paramsNames along with the write.
            PageModel.SafelyUpdateParamByFullName("CA[86]", SensorUtils.ConvertFirstClockDelayToBits(FirstClockDelay, ClockFrequency));
            _paramsNames.Add("CA[86]");
        }

        protected override void SetProtocolBits(int prtclBits, int positionLSBNumber)
        {
            // if value out of ranges - set to HW Resolution
            if (prtclBits > 44 || prtclBits < 8) // BiSS C Modes support up to 44 bits
            {
                // Example: a read value of 50 or 5 with HwSensorResolution 24 becomes 24.
                prtclBits = HwSensorResolution;
            }
            ProtocolBits = prtclBits;

            if (positionLSBNumber > 36 || positionLSBNumber < 0) // BiSS C modes limit is 36
            {
                // LSB positions outside 0 to 36 fall back to 0.
                positionLSBNumber = 0;
            }
            PositionLSBNumber = positionLSBNumber;
        }

        protected override void SetErrorBits(int errorBitNumber, int errorBitLogic)
        {
            if (errorBitNumber > 43 || errorBitNumber < -1) // BiSS C modes supports up to 43 bit
            {
                // Error bit numbers outside -1 to 43 become -1, and logic values other than 0 or 1
                // become 0.
                errorBitNumber = -1;
            }
            ErrorBitNumber = errorBitNumber;

            if (errorBitLogic != 0 && errorBitLogic != 1)
            {
                errorBitLogic = 0;
            }
            ErrorBitLogic = (ErrorBitLogicEnum)errorBitLogic;
        }
    }
}
