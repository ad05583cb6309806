/*
 * Same as the port A variant, but it keeps the pulse width in CA[50]; init reads it regardless of
 * initDefaults, and save writes it back.
 */
namespace SyreLio.Tuner.Model.Feedback.PulseAndDirection
{
    public class PulseAndDirectionPortBSensorModel : PulseAndDirectionSensorModel
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PulseAndDirectionPortBSensorModel()
            : base(SensorID.PulseAndDirectionPortB)
        {
        }
        #endregion Constructors

        #region Functions

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            ReadPulseWidth("CA[50]");
        }

        protected override void SensorSpecificAfterSave()
        {
            SavePulseWidth("CA[50]");
        }

        #endregion Functions
    }
}
