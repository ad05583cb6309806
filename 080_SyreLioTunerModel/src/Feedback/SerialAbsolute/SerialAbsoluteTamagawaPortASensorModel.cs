/*
 * Models a Tamagawa sensor on port A: whatever CA[36] and CA[59] hold, the clock is set to F2500
 * and the hardware resolution to 17 bits.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Target.Model;

    public class SerialAbsoluteTamagawaPortASensorModel : SerialAbsoluteSensorModel
    {
        public SerialAbsoluteTamagawaPortASensorModel()
            : base(SensorID.SerialAbsoluteTamagawaPortA)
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
