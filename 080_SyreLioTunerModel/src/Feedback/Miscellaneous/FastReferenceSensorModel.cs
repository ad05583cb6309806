/*
 * Sensor model for the FastReference sensor ID, with no behavior beyond SensorBaseModel.
 */
namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class FastReferenceSensorModel : SensorBaseModel
    {
        #region Constructor

        public FastReferenceSensorModel() : base(SensorID.FastReference)
        { }
        #endregion
    }
}
