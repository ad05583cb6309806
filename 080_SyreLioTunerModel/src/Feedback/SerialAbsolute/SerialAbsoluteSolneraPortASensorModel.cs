/*
 * Overrides the serial absolute base so that the CA[36] load, the CA[59] load and a reset to
 * defaults all give fixed values. It also picks polling every two TS for the TS range between 100
 * and 60.
 */
namespace SyreLio.Tuner.Model.Feedback.SerialAbsolute
{
    using SyreLio.Target.Model;

    /// <summary>
    /// Solnera sensor: the clock is fixed at 12.5 MHz and the resolution at 13 bits whatever
    /// CA[36] and CA[59] hold.
    /// </summary>
    public class SerialAbsoluteSolneraPortASensorModel : SerialAbsoluteSensorModel
    {
        public SerialAbsoluteSolneraPortASensorModel()
            : base(SensorID.SerialAbsoluteSolneraPortA)
        { }

        protected override void SetCommunicationParameters(bool initDefaults)
        {
            if (initDefaults)
            {
                // A reset to defaults sets the filter and clock here; otherwise the base
                // implementation decides them.
                InputFilter = 240;  // 1 * (240 + 1) = 2 usec
                ClockFrequency = ClockFrequency.F1250; // CA[36] = 12,500,000
            }
            else
            {
                base.SetCommunicationParameters(initDefaults);
            }
        }

        protected override void SetClockFrequencyFromCA36(int value)
        {
            ClockFrequency = ClockFrequency.F1250;
        }

        protected override SerialDataPolling GetDataPollingForTSBetween100And60()
        {
            // The same polling is returned for every TS within that range.
            return SerialDataPolling.EveryTwoTS;
        }

        protected override void SetHwSensorResolution(int ca59)
        {
            HwSensorResolution = 13;
        }
    }
}
