/*
 * Holds the per-run state of a move-and-settle experiment: a recorder runtime model built at
 * construction, a recorder tool model set later, and the raw-data file's writer, path and open and
 * created flags. The lock object is exposed so that callers can serialize access to the writer and
 * its flags; nothing here takes the lock itself.
 */
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.Recorder.Model;
using System.IO;

namespace SyreLio.MoveAndSettle.Model.ExperimentProcess
{
    public class MoveAndSettleExperimentRuntimeModel : ExperimentRuntimeModel
    {
        public MoveAndSettleExperimentRuntimeModel()
            : base()
        {
            // Created up front so this model is non-null straight after construction, while
            // RecorderToolModel stays null until assigned.
            ExperimentRecorderRuntimeModel = new ExperimentRecorderRuntimeModel();
        }

        public RecorderToolModel RecorderToolModel { get; set; }
        public ExperimentRecorderRuntimeModel ExperimentRecorderRuntimeModel { get; set; }

        #region for data raw

        public TextWriter RawData_tw { get; set; }

        private bool _is_RawData_Open = false;
        public bool Is_RawData_Open
        {
            get { return _is_RawData_Open; }
            set { _is_RawData_Open = value; }
        }
        public bool Is_RawData_Created { get; set; }
        public string RawDataFilePath { get; set; }

        /// <summary>
        /// Has no setter, so every caller locks on the same object for the life of this instance.
        /// </summary>
        private object _rawDataFileLocker = new object();
        public object RawDataFileLocker
        {
            get { return _rawDataFileLocker; }
        }
        #endregion
    }
}
