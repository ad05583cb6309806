using System.Threading;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Recorder.Action.RecordingAction;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Runs an experiment on a background thread, reporting to ProgressAccessor, and records drive
    /// signals on the way through the recorder tool's model (RecorderBL.ToolModel): the experiment
    /// sets up the recording, calls ResetWaitRecording, StartRecording, excites the axis and then
    /// WaitRecording, after which the recorded signals stand in the recorder model's data.
    /// </summary>
    public abstract class BaseWorkerWithRecorder
    {
        /// <summary>
        /// How often WaitRecording looks at the user's abort, in milliseconds.
        /// </summary>
        private const int AbortPollInterval = 100;

        /// <summary>
        /// The drive of the experiment.
        /// </summary>
        protected SingleAxisTargetModel target;

        private readonly NGRecorderBL _recorderBL = new NGRecorderBL();
        private readonly ManualResetEvent _recordingEnded = new ManualResetEvent(false);
        private volatile bool _recordingSucceeded;
        private bool _recordingStarted;

        protected BaseWorkerWithRecorder()
        {
            _recorderBL.UpdateEvent += RecorderUpdate;
        }

        /// <summary>
        /// The model of the experiment.
        /// </summary>
        public abstract BaseLoopModel LoopModel { get; set; }

        public SingleAxisTargetModel TargetModel
        {
            get { return target; }
            set { target = value; }
        }

        public IProgressAccessor ProgressAccessor { get; set; }

        public NGRecorderBL RecorderBL
        {
            get { return _recorderBL; }
        }

        /// <summary>
        /// Starts DoWork on a background thread and returns at once.
        /// </summary>
        public void Start()
        {
            new Thread(DoWork) { IsBackground = true, Name = GetType().Name }.Start(null);
        }

        protected abstract void DoWork(object data);

        /// <summary>
        /// Reads the motor and drive data the loop model's calculations rest on (see
        /// BaseLoopModel.Init) from the drive into LoopModel.MotorData.
        /// </summary>
        protected bool PrepareMotorData()
        {
            BaseLoopModel loopModel = LoopModel;
            loopModel.TargetModel = target;
            bool oldVersion = loopModel.DalvedexFirmwareVersion;

            CommandsContainer motorParams = new CommandsContainer { Target = target };
            foreach (string name in new[] { "MC", oldVersion ? "BV" : "WI[36]", "CL[1]", "PL[1]", "CA[18]", "CA[19]", "WS[4]", "WS[22]", "CA[25]", "CA[28]" })
            {
                motorParams.CreateWithDefaultValue(name);
            }
            return motorParams.ReadAllFromDrive(false) && loopModel.Init(motorParams, oldVersion);
        }

        /// <summary>
        /// Forgets the end of an earlier recording, before the next one starts.
        /// </summary>
        protected void ResetWaitRecording()
        {
            _recordingSucceeded = false;
            _recordingStarted = false;
            _recordingEnded.Reset();
        }

        /// <summary>
        /// Starts the recorder tool's recording on its selected drive, as its start button does.
        /// </summary>
        protected void StartRecording()
        {
            IActionBaseExt<IRecorderBL> startAction = ActionsRepository.Instance.GetIAction(typeof(StartRecordingAction)) as IActionBaseExt<IRecorderBL>;
            if (startAction == null)
                return;
            startAction.Execute(_recorderBL);
            _recordingStarted = _recorderBL.IsActive || _recordingEnded.WaitOne(0);
        }

        /// <summary>
        /// Waits until the recording has ended and its data is uploaded. False when it did not
        /// start, failed or was cancelled, or when the user aborts meanwhile.
        /// </summary>
        protected bool WaitRecording()
        {
            if (!_recordingStarted)
                return false;
            while (!_recordingEnded.WaitOne(AbortPollInterval))
            {
                if (ProgressAccessor != null && ProgressAccessor.IsAborting)
                {
                    _recorderBL.StopRecording();
                    return false;
                }
            }
            return _recordingSucceeded;
        }

        private void RecorderUpdate(RecordStep step, int total, int current)
        {
            switch (step)
            {
                case RecordStep.Recording_UploadCompleted:
                    _recordingSucceeded = true;
                    _recordingEnded.Set();
                    break;
                case RecordStep.Recording_Failed:
                case RecordStep.Recording_UploadFailed:
                case RecordStep.Recording_Cancelled:
                case RecordStep.Recording_CancelledSaveCompleted:
                    _recordingSucceeded = false;
                    _recordingEnded.Set();
                    break;
            }
        }
    }
}
