using SyreLio.Core.DataDispatcher;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.DataTypes.TargetDevices.EASCAN;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentPage;
using SyreLio.Tuner.Model.Data;
using SyreLio.Tuner.Model.RecordingPage;

namespace SyreLio.ApplicationTools.Model.CoggingCompensation
{
    /// <summary>
    /// Tuner model with a recorder, held by the tool model as CoggingData.
    /// </summary>
    public class CoggingDataModel : TunerBaseModelWithRecorder
    {
        #region Constructor

        /// <summary>
        /// CoggingDataModel Default c'tor
        /// </summary>
        public CoggingDataModel()
            : base()
        {
        }

        #endregion
    }
}
