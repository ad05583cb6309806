/*
 * Pulse-and-direction sensor on port A. It loads the pulse width from CA[51] after every init,
 * whether or not defaults are requested, and writes it back to CA[51] after save.
 */
namespace SyreLio.Tuner.Model.Feedback.PulseAndDirection
{
    public class PulseAndDirectionPortASensorModel : PulseAndDirectionSensorModel
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PulseAndDirectionPortASensorModel()
            : base(SensorID.PulseAndDirectionPortA)
        {
        }

        #endregion Constructors
    
        #region Functions

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            ReadPulseWidth("CA[51]");
        }

        protected override void SensorSpecificAfterSave()
        {
            SavePulseWidth("CA[51]");
        }

        #endregion Functions
    }
}
