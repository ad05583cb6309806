/*
 * Subclass of TunerBaseModelWithRecorder used as the cogging data model; it adds nothing to its
 * base.
 */
using SyreLio.Recorder.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.ApplicationTools.Model.CoggingCompensation
{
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
