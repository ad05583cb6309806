/*
 * Ties the socket profiler sensor ID to the shared sensor base, adding no parameters or behavior
 * of its own.
 */
namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class SocketProfilerSensorModel : SensorBaseModel
    {
        #region Constructors
    
        /// <summary>
        /// Constructor
        /// </summary>
        public SocketProfilerSensorModel()
            : base(SensorID.SocketProfiler)
        {
        }

        #endregion Constructors
    }
}
