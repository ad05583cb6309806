/*
 * Runs one recording session on a GMAS device for the recorder tool and feeds the results back
 * into the tool model's charts and signals. InitRecorder turns the selected target's recording
 * setup into a library setup, starts recording through the target's GMAS communication and works
 * out the byte size of one sample. StartRecordingWorker then launches a BackgroundWorker that
 * polls the device status every few milliseconds, raises UpdateEvent progress and uploads data
 * once the device reports it ready. Non-Automatic data is copied onto the chart signals through
 * the UI dispatcher, while Automatic raw data is queued for the AutoRecorderWorker and signalled
 * through its AutoReset. StopRecording, the target's IsInRecordingMode changes and
 * RecordingComplete all coordinate through _recorderActive, _oneCycleCompleted and the worker, so
 * ToolModel must be set before InitRecorder is called.
 */
namespace SyreLio.Recorder.Action.RecordingAction
{
    #region Types Using
    using System.Windows;
    using Common.Logging;
    using SyreLio.Communication.Base;
    using SyreLio.Communication.Drive;
    using SyreLio.Communication.GMAS;
    using SyreLio.Controller.Action;
    using SyreLio.ErrorProcessing;
    using SyreLio.Recorder.Action.Properties;
    using SyreLio.Recorder.Model;
    using SyreLio.Recorder.Model.Setup;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using System;
    using System.Collections.Generic;    
    using System.Windows.Forms;
    using SyreLio.Core.UI.DynamicDialog;
    using System.ComponentModel;
    using System.Threading;
    using DraleLix.GMAS.MMCLibDotNET.Recording;
    using DraleLix.GMAS.MMCLibDotNET;
    using DraleLix.GMAS.MMCLibDotNET.Personality;
    using SyreLio.Tools.Model;
    using System.Windows.Threading;
    using System.Linq;
    using DraleLix.Common.EASComponents.Personality; 
    using DraleLix.Common.EASComponents.Recording;
    using SyreLio.Core.Base.Threading;
    #endregion
    
    /// <summary>
    /// GmasRecorderBL
    /// </summary>
    public class GmasRecorderBL : IRecorderBL, IDisposable
    {
        #region Fields
        /// <summary>
        /// Shared by all instances; GetBoolVarBitIndex uses it to report a missing Maestro target,
        /// and the worker uses it for debug traces.
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(typeof(GmasRecorderBL));
        /// <summary>
        /// Created once per instance and reused for every Automatic run. StopRecording cancels it,
        /// and the status worker hands raw uploads to it through its queue.
        /// </summary>
        private AutoRecorderWorker _autoRecorderWorker = new AutoRecorderWorker();
        /// <summary>
        /// Status-polling worker for the current run. StartRecordingWorker replaces it on every
        /// start, and AbortRecording disposes it and sets it to null.
        /// </summary>
        private BackgroundWorker _recWaiting;


        /// <summary>
        /// Set by InitRecorder with an 'as' cast. If the target's communication is not GMAS it
        /// stays null, and the exception this causes in InitRecording is caught by InitRecorder,
        /// which then returns false.
        /// </summary>
        private IGMASCommunication iGMASCommunication = null;
        /// <summary>
        /// Number of display signals captured by InitRecording. It bounds the sample-size loop and
        /// is passed on to the auto worker.
        /// </summary>
        private int _currentCapacity = 0;
        private TargetModel _target;                // Reference verse ToolModel.CurrentTarget
        private bool _recorderActive = false;       // Indicator for Recorder is active    
        private bool _oneCycleCompleted = false;    // Indicator for GMAS single mode already completed
        private uint _dataLength = 0;               // Cached _dataLength update value     
        /// <summary>
        /// Bytes per sample summed over all signals by InitRecording, then handed to the auto
        /// worker.
        /// </summary>
        private int _sampleSize = 0;                // Cached Sample Size        
        /// <summary>
        /// A single error record passed by ref to every library call, both on the UI thread and on
        /// the worker thread; SetErrorProcced reads its errorID after a failure.
        /// </summary>
        private GMAS_ERROR gErr = new GMAS_ERROR();
        /// <summary>
        /// Written both by StopRecording and by the polling loop, so it holds the result of
        /// whichever call ran last.
        /// </summary>
        private COMMAND_RESULT cRes;                // Results from gmasCommunication
        /// <summary>
        /// The library setup that was last passed to StartRecording, built by GetAPIRecorderSetup.
        /// </summary>
        private MaestroRecordingSetup _apiSetup = null;        
        private RecorderToolModel _toolModel;
        
        #endregion //Fields

        #region Events
        /// <summary>
        /// Event for raising the end of copyAutoDataProcess event
        /// </summary>
        public event EventHandler CopyAutoDataFinishEvent;
        /// <summary>
        /// Sets up the hosting RecorderToolModel
        /// </summary>
        public RecorderToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // The handler is moved from the old model to the new one so that only the current
                // model's target changes reach InitTarget.
                if (_toolModel != null)
                {
                    // De-register from previous TargetModel
                    _toolModel.SelectedTargetChanged -= _toolModel_SelectedTargetChanged;
                }
                _toolModel = value;
                if (_toolModel != null)
                {
                    // Register changes to the currently selected target
                    _toolModel.SelectedTargetChanged += _toolModel_SelectedTargetChanged;
                }
                // Rebinds _target, and its PropertyChanged handler, to the selected target of the
                // new model.
                InitTarget();
            }
        }
        /// <summary>
        /// Indicates is recorder is active, see UpdateEvent for recording status
        /// </summary>
        public bool IsActive
        {
            // True from the moment StartRecordingWorker starts until StopRecording, AbortRecording
            // or RecordingComplete clears it; the polling loop exits as soon as it reads false.
            get { return _recorderActive; }
        }

        public TriggerSlopeGmas SlopeType { get; set; }
        public bool RegimeTuning { get; set; }

        /// <summary>
        /// Overwritten on each status poll with the latest phase, so it is set from the worker
        /// thread.
        /// </summary>
        public MaestroRecordStep RecordStep { get; set; }

        /// <summary>
        /// Notify about recording progress
        /// </summary>
        /// <param name="rc">Progress step</param>
        /// <param name="total">Size of progress</param>
        /// <param name="current">Current progress</param>
        public delegate void UpdateRecordingStatus(MaestroRecordStep rc, int total, int current);

        /// <summary>
        /// Notifies to update menu
        /// </summary>
        public event UpdateRecordingStatus UpdateEvent;

        /// <summary>
        /// Delegates to indicate the it has accepted the data
        /// </summary>
        public event RecordedDataAcceptedDelegate RecordedDataAccepted;

        /// <summary>
        /// Run after a non-Automatic copy in CopyDataToGUI and again on a Normal stop in
        /// RecordingComplete; when it is null both calls are skipped.
        /// </summary>
        public IActionBaseExt<RecorderToolModel> DataCopyAction { get; set; }

        #endregion // Events

        #region Constructors
        public GmasRecorderBL()
        {
            RegimeTuning = true;
        }
        #endregion //Constructors

        #region Methods

        #region Public Methods
        /// <summary>
        /// Inits the Recorder and setup of the recording.
        /// </summary>
        /// <returns>success</returns>
        public Boolean InitRecorder()
        {
            try
            {
                // Must come before InitRecording, which calls StartRecording on this reference.
                iGMASCommunication = _target.Communication as IGMASCommunication;
                // InitRecording has already reported any device error, so here the method only
                // returns without starting the worker.
                if (!InitRecording())
                {                    
                    return false;
                }                
                // Initialize thread-safe worker to track recording
                StartRecordingWorker();
            }
            catch
            {
                // Any exception thrown during setup makes InitRecorder return false, with no
                // further message.
                return false;
            }
            return true;
        }
        #endregion //Public methods

        #region Private Methods
        /// <summary>
        /// React to change in target properties
        /// </summary>
        void TargetPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The string has to match the TargetModel property name exactly, or this case
                // never runs.
                case "IsInRecordingMode":
                    // In case recording mode has been changed from ON to OFF, stop recording
                    if (_recorderActive && !((TargetModel)sender).IsInRecordingMode)
                    {
                        StopRecording();
                    }
                    break;
            }
        }
        
       /// <summary>
        /// Activate the BackgroundWorker, which repeatedly check Recorder status. 
        /// Only if returned status is finished, it will upload 
        /// the recording data and stop recorder.
        /// </summary>
        private void StartRecordingWorker()
        {
            // The auto-save counters start again from zero for each new run.
            _toolModel.AutoSavedFileCount = 0;
            _toolModel.LastSavedX = 0;

            // Set the normal run values      
            if (_toolModel.DispData != null)
            {
                // Every chart is flagged for a first record. Only Normal trigger mode also marks
                // the run as normal. RecordingComplete clears both flags when the run ends.
                foreach (ChartData chart in _toolModel.DispData.ChartDataList.Values)
                {
                    chart.IsFirstRec = true;
                    if (_toolModel.CurrentRecordingSetup.TriggerSetup != null &&
                        _toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Normal)
                    {
                        chart.IsNormalRun = true;
                    }
                }
            }

            // The old worker is detached before it is disposed, so a late completion from a
            // previous run cannot call RecordingComplete for this run.
            if (_recWaiting != null)
            {
                _recWaiting.DoWork -= WaitForRecodingFinish;
                _recWaiting.RunWorkerCompleted -= RecordingComplete;
                _recWaiting.Dispose();
            }

            _recWaiting = new BackgroundWorker();
            _recWaiting.DoWork += WaitForRecodingFinish;
            // The polling loop itself watches _recorderActive. StopRecording clears that flag and
            // then calls CancelAsync.
            _recWaiting.WorkerSupportsCancellation = true;
            _recWaiting.RunWorkerCompleted += RecordingComplete;
            // This has to be set before RunWorkerAsync. Otherwise the loop's first check would
            // read false and end the run at once.
            _recorderActive = true;                

            // From here WaitForRecodingFinish polls on a pool thread. RunWorkerCompleted raises
            // RecordingComplete once it returns.
            _recWaiting.RunWorkerAsync(this);

            // Start auto-record thread
            if (_toolModel.RecordingSetups[_target].TriggerSetup.TrigMode == TriggerMode.Automatic)
            {                
                // The handler subscribes here on every Automatic start. The handler removes itself
                // when it runs, so it fires once for each subscription.
                _autoRecorderWorker.CopyAutoDataFinishEvent += _autoRecorderWorker_CopyAutoDataFinishEvent;
                // Uses the sample size and signal count computed by InitRecording, so
                // InitRecording has to run before this.
                _autoRecorderWorker.InitWorker(_toolModel, _target, _sampleSize, _currentCapacity);
                _autoRecorderWorker.StartWorker();
            }
        }

        private void _autoRecorderWorker_CopyAutoDataFinishEvent(object sender, EventArgs e)
        {
            if (_autoRecorderWorker != null)
            {
                _autoRecorderWorker.CopyAutoDataFinishEvent -= _autoRecorderWorker_CopyAutoDataFinishEvent;
            }

            // Forwards the auto worker's finish to this object's subscribers, with this object as
            // sender and null event args.
            if (CopyAutoDataFinishEvent != null)
            {
                CopyAutoDataFinishEvent(this, null);
            }
            // Automatic runs build the time axis only here, once the auto copy has finished.
            CreateTimeSignal(_toolModel);
        }

        /// <summary>
        /// Inits Recording settings to prepare recorder for work.
        /// </summary>
        /// <returns>True in case of success</returns>
        private Boolean InitRecording()
        {
            // Cleared so that a Normal run counts as completed only after CopyDataToGUI has marked
            // a fresh cycle.
            _oneCycleCompleted = false;
                        
            // The signal count is fixed at this point. Signals that CreateTimeSignal inserts later
            // are not counted.
            _currentCapacity = _toolModel.DispData.RecordingData.SignalDataList.Count;

            // Set the data lenge
            uint timeResolution = (uint)_toolModel.RecordingSetups[_target].TimeResolution;
            // Reciprocal of SamplingTime × TimeResolution, truncated to an integer; for example,
            // 0.001 × 2 gives 1 / 0.002 = 500.
            uint autoDataLength = (uint)(1 / (_toolModel.RecordingSetups[_target].SamplingTime * timeResolution));
            // A product above 0.5 truncates to 0 or 1, so the length is raised to a floor of 2.
            if (autoDataLength <= 2)
            {
                autoDataLength = 2;
            }
            // Only Automatic uses the derived length. Every other trigger mode takes RecordingLength
            // from the setup unchanged.
            _dataLength = (uint)((_toolModel.RecordingSetups[_target].TriggerSetup.TrigMode == TriggerMode.Automatic) ?
                    (int)autoDataLength : _toolModel.RecordingSetups[_target].RecordingLength);

            // Built from RecordingSetups[_target], the same entry this method reads for the length
            // and trigger mode.
            _apiSetup = GetAPIRecorderSetup();
            
            MaestroPersonality GmasPersonality =
                    _toolModel.Personality as MaestroPersonality;
            
            // If the call fails, gErr carries the device error ID that the cases below inspect.
            COMMAND_RESULT cmdResult = iGMASCommunication.StartRecording(_apiSetup, GmasPersonality, ref gErr);

            switch (cmdResult)
            {
                // A library-level failure is reported under the begin code, and the device is not
                // told to stop.
                case COMMAND_RESULT.LIBRARY_ERROR:                  
                    SetErrorProcced("beginError", gErr);
                    return false;
                case COMMAND_RESULT.OBJECT_RETURNED_ERROR:
                    // For error ID -5 the busy message is shown with Yes/No. Yes stops the
                    // recording, No leaves it running, and either way the start fails.
                    if (gErr.errorID == -5)
                    {
                        // Show warning about Gmas Recorder already in Progress                        
                        String txtRecBusy = Resources.Recording_Gmas_is_in_progress;                       

                        DialogResult result = MessagePanel.ShowErrorMessagePanel(
                                        Resources.Gmas_Recorder, txtRecBusy, MessageBoxButtons.YesNo);
                        
                        if (result == DialogResult.Yes)
                        {
                            StopRecording();
                        }
                    }
                    else
                    {
                        // Any other object error is reported and the device is stopped, so the
                        // start is left with nothing running.
                        SetErrorProcced("beginError", gErr);
                        StopRecording();
                    }                    
                    return false;
                // Any other result, success included, goes on to the sample-size calculation.
                default:
                    break;
            }

            //Calculation the size of bytes received from the device
            _sampleSize = 0;
            for (int sigIndex = 0; sigIndex < _currentCapacity; sigIndex++)
            {
                SignalData sig = _toolModel.DispData.RecordingData.SignalDataList[sigIndex];
                if (sig != null && sig.PIData != null)
                {
                    Int32 dataType = Convert.ToInt32(sig.PIData.DataType);                                            
                    switch (dataType)
                    {
                        case 7:
                        case 8:
                        case 10:
                            _sampleSize += 2;
                            break;
                        case 9:                        
                            _sampleSize += 1;
                            break;
                        default:
                            _sampleSize += 1;
                            break;
                    }                    
                }
                else
                {
                    // Used when a signal has no PIData; the signal's SignalMetaData must then be
                    // present.
                    switch (_toolModel.DispData.RecordingData.SignalDataList[sigIndex].SignalMetaData.SignalType)
                    {
                        case 0:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                            _sampleSize += 1;
                            break;
                        case 1:
                            _sampleSize += 2;
                            break;
                        default:
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stop recorder.
        /// </summary>
        public void StopRecording()
        {
            // Captured before _recorderActive is cleared below, so the stop status is raised only
            // when a run was actually active.
            bool recordingMode = _recorderActive;
            // A missing trigger setup counts as Manual, as it does in the worker and in
            // RecordingComplete.
            TriggerMode trMode = _toolModel.CurrentRecordingSetup.TriggerSetup == null ? TriggerMode.Manual : _toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode;
            if (trMode == TriggerMode.Automatic)
            {
                _toolModel.IsAutoOnStoping = true;
            }
            // Clearing this makes the polling loop set e.Cancel and return at its next check, so
            // RecordingComplete sees a cancelled run.
            _recorderActive = false;
            // Falls back to the tool model's selected target when _target has not been bound.
            if (_target != null)
            {
                _target.IsInRecordingMode = false;
            }
            else if (ToolModel.SelectedTarget != null)
            {
                ToolModel.SelectedTarget.IsInRecordingMode = false;
            }
            MaestroRecordStep recState = MaestroRecordStep.MAESTRO_RECORD_STOP_SUCCESSFULLY;
            // Check TriggerMode
            if (trMode == TriggerMode.Automatic || (_oneCycleCompleted && trMode == TriggerMode.Normal))
            { // In Automatic or waitForCycleCompleted, recording should be considered completed
                recState = MaestroRecordStep.MAESTRO_RECORD_COMPLETED;
            }

            if (recordingMode)
            {
                // Update the Recording panel with stop recording status                    
                UpdateEventRun(recState, 0, 0);
            }

            this.ToolModel.IsTargetLocked = false;
            if (_recWaiting != null)
            {
                // Requests cancellation of the status worker.
                _recWaiting.CancelAsync();
            }
           // AutoReset is signalled right after CancelWorker; it is the same signal the status
           // worker sets when it queues an upload.
           _autoRecorderWorker.CancelWorker();
            _autoRecorderWorker.AutoReset.Set();
            // The device-level stop is sent only while the target is still connected; otherwise
            // only local state is reset.
            if (iGMASCommunication != null && _target != null && _target.Connected)
            {
                cRes = iGMASCommunication.StopRecording(ref gErr);
                switch (cRes)
                {
                    // A library failure gets a generic communication message, while an object
                    // error is resolved against the personality's error table. Success raises
                    // nothing.
                    case COMMAND_RESULT.LIBRARY_ERROR:
                        ErrorDispatchingService.Instance.ShowErrorMessage(
                            MessageCategoryEnum.ToolSpecificMessages, true, "GmasCommunicationFailure");
                        break;
                    case COMMAND_RESULT.OBJECT_RETURNED_ERROR:
                        SetErrorProcced("uploadDataError", gErr);
                        break;                    
                }
            }
        }

        /// <summary>
        /// Get setup from tool Model and save to API setup.
        /// </summary>
        private MaestroRecordingSetup GetAPIRecorderSetup()
        {
            RecordingSetup recorderSetup = _toolModel.RecordingSetups[_target];
            MaestroRecordingSetup aPISetup = new MaestroRecordingSetup();

            aPISetup.RecordingDuration = recorderSetup.RecordingDuration;
            aPISetup.RecordingLength = recorderSetup.RecordingLength;
            aPISetup.SamplingTime = recorderSetup.SamplingTime;
            // Cleared first so the library setup carries only the signals in this recording setup.
            aPISetup.SignalData.Clear();
            foreach (SignalSetup sigSetup in recorderSetup.GetSignalList())
            {
                RecordingSignalSetup setup = new RecordingSignalSetup();
                setup.AxisRef = GetAxisRererence(sigSetup.Target);
                // Each signal is sent either as metadata or as a PI variable flagged with IsPI,
                // never as both.
                if (sigSetup.MetaData != null)
                {
                    setup.SignalMetaData = new SignalMetaDataEx();
                    // MetaData Mode
                    setup.SignalMetaData.Name = sigSetup.MetaData.Name;
                    setup.SignalMetaData.SignalIndex = sigSetup.MetaData.SignalIndex;
                    setup.SignalMetaData.SignalSize = sigSetup.MetaData.SignalSize;
                    setup.SignalMetaData.SignalType = sigSetup.MetaData.SignalType;
                }
                else
                {
                    setup.IsPI = true;
                    setup.PIData = new VariableGallerexPI();
                    setup.PIData.BitOfsset = sigSetup.PIData.BitOfsset;
                    setup.PIData.DataType = sigSetup.PIData.DataType;
                    setup.PIData.InOutType = sigSetup.PIData.InOutType;
                    setup.PIData.VarOffset = sigSetup.PIData.VarOffset;
                    // The bit index is looked up through the selected target, keyed by the
                    // signal's own target ID, and is 0 when the lookup finds nothing.
                    setup.PIData.BitNumberInByte = GetBoolVarBitIndex(this.ToolModel.SelectedTarget as MaestroTargetModel, sigSetup);
                }
                aPISetup.SignalData.Add(setup);
            }

            // TimeResolution
            aPISetup.TimeResolution = recorderSetup.TimeResolution;
            // The trigger slope and trigger mode are converted by enum cast, so the model and
            // library enums must use the same numeric values.
            DraleLix.GMAS.MMCLibDotNET.Recording.TriggerSetup trigSetup = new DraleLix.GMAS.MMCLibDotNET.Recording.TriggerSetup();
            trigSetup.AxisRef = GetAxisRererence(recorderSetup.TriggerSetup.Target);
            trigSetup.Delay = recorderSetup.TriggerSetup.Delay;
            trigSetup.High = recorderSetup.TriggerSetup.High;
            trigSetup.Low = recorderSetup.TriggerSetup.Low;
            trigSetup.SetupType = recorderSetup.TriggerSetup.Type;
            trigSetup.SlopeType = (TriggerSlope)recorderSetup.TriggerSetup.SlopeTypeGmas;
            trigSetup.TriggerMode = (RecordingTriggerMode)recorderSetup.TriggerSetup.TrigMode;

            // A trigger signal is attached only when a trigger type is set and a signal is chosen.
            // Without metadata the signal is sent with an empty SignalMetaDataEx.
            if (recorderSetup.TriggerSetup.Type != DraleLix.Common.EASComponents.Recording.TriggerSetupType.NONE && recorderSetup.TriggerSetup.TriggerSignal != null)
            {
                SignalMetaData metaData = recorderSetup.TriggerSetup.TriggerSignal.MetaData;
                RecordingSignalSetup recSig = new RecordingSignalSetup();
                recSig.AxisRef = GetAxisRererence(recorderSetup.TriggerSetup.TriggerSignal.Target);
                recSig.SignalMetaData = new SignalMetaDataEx();
                if (metaData != null)
                {
                    recSig.SignalMetaData.Name = metaData.Name;
                    recSig.SignalMetaData.SignalIndex = metaData.SignalIndex;
                    recSig.SignalMetaData.SignalSize = metaData.SignalSize;
                    recSig.SignalMetaData.SignalType = metaData.SignalType;
                }
                trigSetup.TriggerSignal = recSig;
            }
            aPISetup.TriggerSetup = trigSetup;
            return aPISetup;
        }

        /// <summary>
        /// Translate PI variable to binary vector as a differance between a uint bandle.
        /// </summary>
        /// <param name="signalSetup">Pi variable details.</param>
        /// <returns>Bit Index.</returns>
        private uint GetBoolVarBitIndex(MaestroTargetModel targetModel, SignalSetup signalSetup)
        {
            // The index stays 0 when the target is not a Maestro model or the PI variable is not
            // found.
            uint retVal = 0;

            if(targetModel != null)
            {
                // Indexed by the signal target's ID. That slave entry has to exist in the target's
                // PI list.
                SlaveGallerexPI nodeGallerexPI = targetModel.GallerexPI.SlaveGallerexPIList[signalSetup.Target.ID];
                
                VariableGallerexPIEx variable = nodeGallerexPI.GetPIVar(signalSetup.PIData);
                if(variable != null)
                {
                    retVal = variable.BitNumberInByte;
                }
            }
            else
            {
                log.Error("Maestro Targe tModel is null");
            }
            
            return retVal;
        }

        /// <summary>
        /// Fetch single axis reference from Maestro-Group / Maestro-Axis.
        /// </summary>
        /// <param name="target">Device axis reference.</param>
        /// <returns>Axis index.</returns>
        private int GetAxisRererence(TargetModel target)
        {
            // Any target that is neither a group nor a network model yields axis reference 0.
            int retVal = 0;
            if (target is GMASGroupTargetModel)
            {
                retVal = (target as GMASGroupTargetModel).MmcAxis.AxisReference;
            }
            else if (target is GMASNetworkTargetModel)
            {
                retVal = (target as GMASNetworkTargetModel).MmcNode.AxisReference;
            }
            return retVal;
        }

        /// <summary>
        /// Background worker Thread method 
        /// </summary>
        private void WaitForRecodingFinish(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Read once per run, so changing the setup during the run does not change the
                // loop's mode.
                TriggerMode trMode = _toolModel.RecordingSetups[_target].TriggerSetup == null ? TriggerMode.Manual : _toolModel.RecordingSetups[_target].TriggerSetup.TrigMode;
                DraleLix.Common.EASComponents.Recording.RecordingData data = null;
                // The outer loop runs once when the trigger mode is Manual. Triggered modes repeat
                // the poll-and-upload cycle until the run is cancelled or deactivated.
                do
                {
                    uint currAxisBufIdx = 0;
                    uint currDevState;
                    MaestroRecordStep currRecordingPhase = MaestroRecordStep.MAESTRO_RECORD_UPLOAD_IN_PROGRESS;
                    int count = 0;
                    int infoRate = 5; // 5ms
                    // Re-read at the start of each cycle and used as the progress total for
                    // non-Automatic modes.
                    int recordingLength = _toolModel.RecordingSetups[_target].RecordingLength;
                    do
                    {
                        // Check whether has been asked to cancel
                        if (!_recorderActive)
                        {
                            log.Debug("WaitForRecodingFinish - CancellationPending");
                            e.Cancel = true;
                            e.Result = 0;
                            return;
                        }

                        RecordingStatus status = null;
                        cRes = iGMASCommunication.GetRecordingStatus(ref status, ref gErr);

                        switch (cRes)
                        {
                            // Both status errors end the worker with Cancel set and Result 2 while
                            // _recorderActive is still true, so RecordingComplete stops the
                            // recorder and reports an error.
                            case COMMAND_RESULT.LIBRARY_ERROR:
                                ErrorDispatchingService.Instance.ShowErrorMessage(
                                    MessageCategoryEnum.ToolSpecificMessages, true, "GmasCommunicationFailure");
                                e.Cancel = true;
                                e.Result = 2;
                                return;
                            case COMMAND_RESULT.OBJECT_RETURNED_ERROR:
                                SetErrorProcced("statusFailedError", gErr);
                                e.Cancel = true;
                                e.Result = 2;
                                return;
                            default:
                                break;
                        }

                        // A non-zero ready-buffer count is what ends polling in the triggered
                        // modes below.
                        currAxisBufIdx = status.ReadyBuffers;
                        currDevState = (uint)status.RecordingPhase;
                        currRecordingPhase = status.RecordingPhase;
                        // Phases 0 to 4 are passed through as they are. Any other value is
                        // reported as FAILED, but polling still goes on.
                        switch (currDevState)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                                break;
                            default:
                                log.Debug("lower - default");
                                currRecordingPhase = MaestroRecordStep.MAESTRO_RECORD_FAILED;
                                break;
                        }

                        // Buffer counts above 3 are only logged and do not change the flow.
                        switch (currAxisBufIdx)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 3:
                                break;
                            default:
                                log.Debug("following - default");
                                break;
                        }


                        if (trMode == TriggerMode.Automatic)
                        {
                            // In Automatic mode, progress is raised only when the auto worker's time
                            // changes, which keeps the UI from being flooded every 5 ms.
                            if (count != _autoRecorderWorker.CurrentTime)
                            {
                                count = _autoRecorderWorker.CurrentTime;
                                UpdateEventRun(
                                    currRecordingPhase, (int)_toolModel.RecordingSetups[_target].RecordingBufferSize, count);
                            }
                        }
                        else
                        {
                            // Progress counts down the device's recording index; for example,
                            // length 1000 with index 250 reports 750 of 1000.
                            UpdateEventRun(currRecordingPhase, recordingLength, recordingLength - (int)status.RecordignIndex);
                        }
                        RecordStep = currRecordingPhase;

                        // Triggered modes leave the poll loop once at least one buffer is ready.
                        // Manual mode leaves it when the recording index reaches 0.
                        if (trMode != TriggerMode.Manual) 
                        {
                            if (currAxisBufIdx > 0)
                            {
                                if (trMode != TriggerMode.Automatic)
                                {
                                    UpdateEventRun(currRecordingPhase, 100, 100); // Recording finished 100%, uploading...
                                }
                                break;
                            }
                        }
                        else
                        {
                            if (status.RecordignIndex == 0)
                            {
                                UpdateEventRun(currRecordingPhase, 100, 100); // Recording finished 100%, uploading...
                                break;
                            }
                        }

                        Thread.Sleep(infoRate);
                    } while (true);

                    // Automatic mode skips this reset because its progress follows the auto
                    // worker's time.
                    if (trMode != TriggerMode.Automatic)
                    {
                        UpdateEventRun(
                            MaestroRecordStep.MAESTRO_RECORD_UPLOAD_IN_PROGRESS, 100, 0);
                    }

                    // Subscribed only for the duration of the upload, so progress callbacks from
                    // the library arrive through comm_AcceptResultEvent.
                    iGMASCommunication.AcceptResultEvent += comm_AcceptResultEvent;

                    if (trMode == TriggerMode.Automatic)
                    {
                        int[] rawData = null;

                        // The result is not checked; whatever ends up in rawData is queued.
                        cRes = iGMASCommunication.UploadRecordingData(null, ref rawData, ref gErr);

                        // Locked because the auto worker reads the queue from its own thread.
                        lock (_autoRecorderWorker.RecordedDataQueue)
                        {
                            _autoRecorderWorker.RecordedDataQueue.Enqueue(rawData);
                        }

                        // Signals the auto worker that a new block is waiting in the queue.
                        _autoRecorderWorker.AutoReset.Set();
                    }
                    else
                    {
                        // Non-Automatic uploads come back as a dictionary of signal index to
                        // samples. A null result skips the GUI copy.
                        iGMASCommunication.UploadRecordingDataEx(null, ref data, ref gErr);

                        if (data != null)
                        {
                            CopyDataToGUI(trMode, data.Data);
                        }
                    }

                    iGMASCommunication.AcceptResultEvent -= comm_AcceptResultEvent;
                    // Checked again after the upload, so a stop during the transfer ends the run
                    // before another cycle starts.
                    if (!_recorderActive)
                    {
                        log.Debug("WaitForRecodingFinish - CancellationPending");
                        e.Cancel = true;
                        e.Result = 0;
                        return;
                    }
                } while (!e.Cancel && trMode != TriggerMode.Manual);
                e.Result = 0;
            }
            catch
            {
                // An exception leaves e.Cancel unset, so RecordingComplete takes its non-cancelled
                // branch after this ERROR update.
                UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_ERROR, 100, 100);
            }
        }

        void comm_AcceptResultEvent(object sender, EventArgs e)
        {
            // The library passes the upload progress as a boxed int in sender, and it is reported
            // against a total of 100.
            UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_UPLOAD_IN_PROGRESS, 100, (int)sender);
        }

        /// <summary>
        /// Report internal error.
        /// </summary>        
        /// <param name="msg">Error message.</param>
        private static void SetErrorNotProcced(String msg)
        {
            // Logs the message with a critical prefix and shows it under the general recording
            // code.
            String errMsg = "Critical Error, " + msg;
            log.Error(errMsg);
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ToolSpecificMessages, true, "gmasRecording", msg);
        }

        public void SetErrorProcced(string errorCode, GMAS_ERROR gError)
        {
            // Known IDs show the personality's text and resolution. Negative IDs are flagged as
            // errors and non-negative ones are not.
            if (_toolModel.Personality.ErrorsList.ContainsKey(gError.errorID))
            {
                ShowErrorMessage(MessageCategoryEnum.ToolSpecificMessages, gError.errorID < 0, "gmasRecording",
                                _toolModel.Personality.ErrorsList[gError.errorID].ErrorResolution,
                                _toolModel.Personality.ErrorsList[gError.errorID].ErrorText);

            }
            else
            {
                // An ID that is not in the table falls back to a generic message that names the
                // failed command.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ToolSpecificMessages, gError.errorID < 0, "gmasRecordingUnknown", gError.Command.ToString());
            }
        }

        private void ShowErrorMessage(MessageCategoryEnum category, bool isError, string codeID, string resolution, params String[] detailsParams)
        {
            // The message is borrowed from the factory pool and returned after it is shown, so
            // each borrow is matched by a return.
            InternalErrorMessage parsedMessage = InternalErrorMessageFactory.Instance.BorrowErrorMessage(category, isError, codeID, detailsParams);
            // The resolution from the error table replaces the message's own only when it is
            // non-empty.
            if (!string.IsNullOrEmpty(resolution))
            {
                parsedMessage.ResolutionMessage = resolution;
            }
            ErrorDispatchingService.Instance.ShowErrorMessage(parsedMessage, null, false);
            InternalErrorMessageFactory.Instance.ReturnErrorMessage(parsedMessage);

        }

        /// <summary>
        /// Set caption and report masseges to user.
        /// </summary>
        /// <param name="recSteps">State enume.</param>
        /// <param name="progressSize">Progress size.</param>
        /// <param name="progressValue">Progress value.</param>
        private void UpdateEventRun(MaestroRecordStep recSteps, int progressSize, int progressValue)
        {
            // Also called from the worker thread, so subscribers may run off the UI thread.
            if (UpdateEvent != null)
            {
                UpdateEvent(recSteps, progressSize, progressValue);
            }
        }

        
        #endregion // Private methods

        public void CopyDataToGUI(TriggerMode triggerMode, Dictionary<int, double[]> data)
        {
            // In Automatic mode, data reaches the GUI through the auto-record worker, so this method
            // does nothing.
            if (triggerMode == TriggerMode.Automatic)
            {
                return;
            }

            // The chart update is sent to the UI dispatcher at Background priority.
            DispatchService.Invoke((System.Action)(() =>
            {
                double start = 0;
                List<double> xAxis = new List<double>();
                _toolModel.SelectedResolution = new StringDouble();
                // Each x step is TimeResolution × SamplingTime; for example, 2 × 0.001 gives x
                // values 0, 0.002, 0.004 and so on.
                _toolModel.SelectedResolution.value = _toolModel.CurrentRecordingSetup.TimeResolution * _toolModel.CurrentRecordingSetup.SamplingTime;

                double step = _toolModel.SelectedResolution.value;
                // The x axis length is taken from the entry with key 0, and all signals share it.
                for (int i = 0; i < data[0].Length; i++)
                {
                    xAxis.Add(start);
                    start += step;
                }

                foreach (KeyValuePair<int, double[]> pair in data)
                {
                    // Each dictionary key is used as a position in SignalDataList.
                    _toolModel.DispData.RecordingData.SignalDataList[pair.Key].DataCollection.SetData(xAxis, pair.Value.ToList());
                }

                // Since Gms has different notification scheme, copy data to GUI set recording status completed
                UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_UPLOAD_IN_PROGRESS, 100, 100);
                // Normal runs get only the in-progress 100% update here, because their completion
                // is reported by StopRecording and RecordingComplete.
                if (triggerMode != TriggerMode.Normal)
                {
                    UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_UPLOAD_COMPLETE, 0, 0);
                }

                if (this.DataCopyAction != null && _toolModel.RecordingSetups[_target].TriggerSetup.TrigMode != TriggerMode.Automatic)
                {
                    this.DataCopyAction.Execute(ToolModel);
                }

                // Only untriggered runs build the time signal here. Normal runs build it in
                // RecordingComplete, and Automatic runs build it after the auto copy finishes.
                if (triggerMode == TriggerMode.Manual)
                {
                    CreateTimeSignal(_toolModel);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
            
            // Runs on the calling thread, not inside the dispatched block. It marks a triggered
            // cycle as done so that a later stop reports COMPLETED.
            if (triggerMode != TriggerMode.Manual && _recorderActive)
            {
                _oneCycleCompleted = true;
            }
        }

        /// <summary>
        /// Handle the completion of the worker
        /// </summary>
        public void RecordingComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // A missing trigger setup is treated as Manual, matching StopRecording.
            TriggerMode trMode = _toolModel.RecordingSetups[_target].TriggerSetup == null ? TriggerMode.Manual : _toolModel.RecordingSetups[_target].TriggerSetup.TrigMode;
            try
            {
                // A cancelled worker, or a recorder that has been made inactive, counts as a user
                // or system stop; a worker that cancelled itself on a status error while the
                // recorder was still active is stopped here and shown as an error.
                if (e.Cancelled || !_recorderActive)
                {
                    log.Debug("RecordingComplete - CancelationUsed");
                    // The recorder is still active only when the worker cancelled itself after a
                    // status error, so this path is reported as an error.
                    if (_recorderActive)
                    {
                        _recorderActive = false;
                        StopRecording();
                        UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_ERROR, 100, 100);
                    }
                    else if (trMode == TriggerMode.Automatic || (_oneCycleCompleted && trMode == TriggerMode.Normal))
                    {
                        // In Automatic or waitForCycleCompleted, recording should be considered completed
                        if (trMode == TriggerMode.Normal)
                        {
                            CreateTimeSignal(_toolModel);
                        }

                        UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_COMPLETED, 100, 100);
                    }
                    else
                    {
                        UpdateEventRun(MaestroRecordStep.MAESTRO_RECORD_STOP_SUCCESSFULLY, 100, 100);
                    }
                }
                else
                {
                    // The stop function was not called, Recording was completed
                    if (trMode == TriggerMode.Manual || !_recorderActive)
                    {
                        // Manual runs that finish on their own, or runs that are already inactive,
                        // only reset state and release the worker. No stop command is sent to the
                        // device.
                        AbortRecording();
                    }
                    else
                    {
                        // A triggered run's worker ends uncancelled only when it failed; the error
                        // is already reported, so the recorder is stopped as on a status error.
                        _recorderActive = false;
                        StopRecording();
                    }
                }

            }
            catch
            {
                // Any exception while completing still releases the worker and unlocks the target.
                AbortRecording();
            }
            finally
            {
                // Check if Single Norma Trigger and no first record was getted
                bool noFirstRecord = _toolModel.DispData.ChartDataList.Values
                    .Where(c => !c.IsFirstRec).FirstOrDefault() != null;
                // The condition is true when at least one chart still has IsFirstRec false.
                // IsNormalStopUpdate is raised only for the length of this one DataCopyAction
                // call.
                if (noFirstRecord && 
                    this.DataCopyAction != null && 
                    trMode == TriggerMode.Normal)
                {
                    this._toolModel.IsNormalStopUpdate = true;
                    DataCopyAction.Execute(ToolModel);
                    this._toolModel.IsNormalStopUpdate = false;
                }
                // Stored after every completion, whatever the outcome.
                _toolModel.LastRunTriggerMode = trMode;
                // Reset the IsFirstRec and IsNormalRun flag
                if (_toolModel.DispData != null)
                {
                    // Every chart gets IsFirstRec set back to true and IsNormalRun cleared for the
                    // next run.
                    foreach (ChartData chart in _toolModel.DispData.ChartDataList.Values)
                    {
                        chart.IsFirstRec = true;
                        chart.IsNormalRun = false;
                    }
                }
            }
        }

        private void AbortRecording()
        {
            // Requires a bound _target and a live _recWaiting. Both are dereferenced without
            // checks.
            _recorderActive = false;
            _target.IsInRecordingMode = false;
            ToolModel.IsTargetLocked = false;
            // The handlers are detached before disposal, and the field is set to null so
            // StartRecordingWorker builds a fresh worker.
            _recWaiting.DoWork -= WaitForRecodingFinish;
            _recWaiting.RunWorkerCompleted -= RecordingComplete;

            _recWaiting.Dispose();
            _recWaiting = null;
        }

        /// <summary>
        /// Handler for SelectedTargetChanged
        /// </summary>
        void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            InitTarget();
        }

        /// <summary>
        /// Syncronizes _target from ToolModel.SelectedTarget
        /// </summary>
        void InitTarget()
        {
            // If the selection is cleared, the handler is removed but _target keeps the old
            // reference. A new selection swaps the handler, and the same selection changes
            // nothing.
            if (_toolModel.SelectedTarget == null && _target != null)
            {
                _target.PropertyChanged -= TargetPropertyChanged;
            }
            else if (_toolModel.SelectedTarget != null && _target != _toolModel.SelectedTarget)
            {
                if (_target != null)
                {
                    _target.PropertyChanged -= TargetPropertyChanged;
                }
                _target = _toolModel.SelectedTarget;
                if (_target != null)
                {
                    _target.PropertyChanged += TargetPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Create Time duration signal
        /// </summary>
        private void CreateTimeSignal(RecorderToolModel toolModel)
        {
            // The time signal is built only when some signal already holds data and a current
            // setup exists.
            if (toolModel.DispData.RecordingData.SignalDataList.FirstOrDefault(s => s.DataCollection.Count > 0) != null &&
                toolModel.CurrentRecordingSetup != null)
            {
                double accumulator = 0;
                toolModel.SelectedResolution = new StringDouble();
                toolModel.SelectedResolution.value = toolModel.CurrentRecordingSetup.TimeResolution * toolModel.CurrentRecordingSetup.SamplingTime;

                double step = toolModel.SelectedResolution.value;
                List<double> xAxis = new List<double>();
                // The axis length is taken from the first signal that has data, with one time
                // value per sample.
                for (int i = 0; i < toolModel.DispData.RecordingData.SignalDataList.FirstOrDefault(s => s.DataCollection.Count > 0).DataCollection.Count; i++)
                {
                    xAxis.Add(accumulator);
                    accumulator += step;
                }

                SignalData sig = new SignalData();
                // The time signal uses the time axis for both x and y.
                sig.DataCollection.SetData(xAxis, xAxis);
                sig.Name = Resources.XAXIS_NAME_TIME;
                // Inserting at position 0 moves every existing signal one index later in
                // SignalDataList.
                toolModel.DispData.RecordingData.SignalDataList.Insert(0, sig);
                toolModel.DispData.UnShownSignalsList.Add(new SignalDisplayDataEx { SignalData = sig, Name = sig.Name });
                // Analysis models that requested the x axis get it once, and their flag is cleared
                // so a later run does not add it twice.
                foreach (AnalysisModel analysisModel in toolModel.DispData.RecordingData.AnalysisSignalChartDataList)
                {
                    if (analysisModel.IncludeAxisXIntoCollectionOne)
                    {
                        analysisModel.CollectionOne.Add(sig);
                        analysisModel.IncludeAxisXIntoCollectionOne = false;
                    }
                    if (analysisModel.IncludeAxisXIntoCollectionTwo)
                    {
                        analysisModel.CollectionTwo.Add(sig);
                        analysisModel.IncludeAxisXIntoCollectionTwo = false;
                    }
                }
            }
        }
        /// <summary>
        /// Releases nothing; running workers and event subscriptions are left as they are.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion // Methods
    }
}
