/*
 * Analog sensor for the AnalogSinCosPortB ID, using the inherited analog behavior without changes.
 */
namespace SyreLio.Tuner.Model.Feedback.Analog
{
    /// <summary>
    /// AQB/AQA specific.
    /// </summary>
    public class AnalogSinCosPortBSensorModel : AnalogSensorModel
    {
        public AnalogSinCosPortBSensorModel() : base(SensorID.AnalogSinCosPortB)
        {
        }
    }
}
