using SyreLio.Tuner.Model.Feedback;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// This base class implements the recorder property 
    /// </summary>
    public class TunerBaseModelWithRecorder
    {
        private RecorderToolModel _recorderToolModel;

        public RecorderToolModel RecorderModel
        {
            get { return _recorderToolModel; }
        }

        public TunerBaseModelWithRecorder()
        {
            // Each derived model gets its own recorder. Saving recording setups is turned off
            // because it is not part of the wizards.
            _recorderToolModel = new RecorderToolModel();

            //Not part of each wizard this feature
            _recorderToolModel.AllowSaveRecordingSetups = false;
        }
    }
}
