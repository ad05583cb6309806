namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Target.Model;

    /// <summary>
    /// Lorvolin sensor: the clock is fixed at 25 MHz and the resolution at 17 bits, so CA[36] and
    /// CA[59] are ignored.
    /// </summary>
    public class SerialAbsoluteLorvolinPortASensorModel : SerialAbsoluteSensorModel
    {
        public SerialAbsoluteLorvolinPortASensorModel()
            : base(SensorID.SerialAbsoluteLorvolinPortA)
        { }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            ClockFrequency = ClockFrequency.F2500;
        }

        protected override void SetHwSensorResolution(int ca59)
        {
            HwSensorResolution = 17;
        }
    }
}
