/*
 * Models a Sanyo serial absolute sensor. The clock is read as F4000 only for 40,000,000 and as
 * F2500 otherwise, and the hardware resolution comes from CA[59] only on firmware at or above the
 * Sanyo minimum.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Core.Base.Strings;
    using SyreLio.Target.Model;

    public class SerialAbsoluteSanyoPortASensorModel : SerialAbsoluteSensorModel
    {
        public SerialAbsoluteSanyoPortASensorModel()
            : base(SensorID.SerialAbsoluteSanyoPortA)
        { }
        
        protected override void SetClockFrequencyFromCA36(int value)
        {
            // only 4 / 2.5 MHz is supported
            switch (value)
            {
                case 40000000: 
                    ClockFrequency = ClockFrequency.F4000;
                    break;
                default: 
                    ClockFrequency = ClockFrequency.F2500;
                    break;
            }
        }

        protected override void SetHwSensorResolution(int ca59)
        {
            // A missing DriveVersion counts as old firmware and gives 17. On newer firmware, a
            // CA[59] of 17 or 20 passes through and anything else, such as 19, becomes 17.
            if (DriveVersion == null ||
                DriveVersion < NotationConventions.SanyoFirmwareVersion)
            {
                // it is expected to have 17. So do not allow other options for old FW
                HwSensorResolution = 17;
            }
            else
            {
                // CA[59] = 17 or 20 upte FW 4.1.1
                HwSensorResolution = (ca59 != 17 && ca59 != 20) ? 17 : ca59;
            }
        }
    }
}
