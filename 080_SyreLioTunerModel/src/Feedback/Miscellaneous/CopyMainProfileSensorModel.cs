/*
 * Sensor model for the CopyMainProfile sensor ID, adding no behavior beyond SensorBaseModel.
 */
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class CopyMainProfileSensorModel : SensorBaseModel
    {
        #region Constructor

        public CopyMainProfileSensorModel()
            : base(SensorID.CopyMainProfile)
        {

        }

        #endregion
    }
}
