/*
 * Models a BiSS serial absolute sensor. Temperature support is stored in bit 0 of CA[60], and
 * loaded resolution widths are restricted by whether the axis is linear. Multiturn bits, and on
 * rotary axes the masked-bit value, are dropped before the base resolution logic runs. Three
 * CA[36] clock values map to frequencies. Error reporting is a single bit, so CA[8] collapses to 0
 * or 1.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{

    public class SerialAbsoluteBiSSPortASensorModel : SerialAbsoluteSensorModel
    {
        private bool _temperatureSupport;

        public SerialAbsoluteBiSSPortASensorModel()
            : base(SensorID.SerialAbsoluteBiSSPortA)
        {
        }

        public bool TemperatureSupport
        {
            get
            {
                return this._temperatureSupport;
            }

            set
            {
                if (this._temperatureSupport != value)
                {
                    this._temperatureSupport = value;
                    this.OnPropertyChanged("TemperatureSupport", true);
                }
            }
        }

        public override bool SupportErrorBitwiseMask
        {
            get
            {
                return false; // always one bit... regardless of the version
            }
        }

        protected override void SetSensorSpecificConfiguration(int ca60)
        {
            this.TemperatureSupport = ModelUtils.GetBit(ca60, 0);
        }

        protected override void SaveSensorSpecificConfiguration(ref int ca60)
        {
            if (this.TemperatureSupport)
            {
                ModelUtils.SetBit(ref ca60, 0);
            }
            else
            {
                ModelUtils.ClearBit(ref ca60, 0);
            }
        }

        protected override void SetHwSensorResolution(int ca59)
        {
            // 26 and 32 are kept for any axis, 36 only for linear axes and 18 only for rotary
            // ones. Every other value becomes 26, so a rotary 36 or a linear 18 loads as 26.
            switch (ca59)
            {
                case 26:
                case 32:
                    break;
                case 36:
                    if (!this.IsLinear)
                    {
                        ca59 = 26;
                    }

                    break;
                default:
                    if (this.IsLinear || ca59 != 18)
                    {
                        ca59 = 26;
                    }

                    break;
            }

            this.HwSensorResolution = ca59;
        }

        protected override void SetResolutions(int ca58, int ca59, int ca61, int ca62)
        {
            // Rotary axes pass 0 for ca58, and every axis passes 0 for ca62, so no multiturn bits
            // are loaded. Linear axes keep their ca58.
            base.SetResolutions(this.IsLinear ? ca58 : 0, ca59, ca61, 0);
        }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            // Only 12,500,000 and 50,000,000 select a non-default clock. 25,000,000 and every
            // unlisted value give F2500.
            switch (value)
            {
                case 12500000:
                    this.ClockFrequency = ClockFrequency.F1250;
                    break;
                case 50000000:
                    this.ClockFrequency = ClockFrequency.F5000;
                    break;
                case 25000000:
                default:
                    this.ClockFrequency = ClockFrequency.F2500;
                    break;
            }
        }
    }
}
