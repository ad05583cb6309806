/*
 * Drives a recording run on a single-axis drive target, from setup to displayed curves.
 * InitRecorder turns the tool model's recording setup for the selected target into the drive
 * recorder's setup, configures and starts the recorder, and reads unit factors. It then starts a
 * BackgroundWorker whose WaitForRecodingFinish polls the recorder status, uploads the samples and
 * reports progress. RecordingComplete runs when that worker ends: it copies the data, adds a time
 * signal, raises UpdateEvent and, in Normal trigger mode, re-arms the recorder through
 * InitRecorderAuto for another cycle. StopRecording and the CancelationUsed setter cut this loop
 * short, and the UI side and the worker thread share _recorderActive, _recWaiting and
 * cancelationUsed to signal each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Common.Logging;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Threading;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model;
using Setup = SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Tools.Model;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Recording;
using SyreLio.Recorder.Action.Properties;
using SignalMetaData = DraleLix.Common.EASComponents.Personality.SignalMetaData;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Core.UI.WPF.UserUnits;


namespace SyreLio.Recorder.Action.RecordingAction
{
    /// <summary>
    /// recording microsteps
    /// </summary>
    public class NGRecorderBL : IRecorderBL, IDisposable
    {
        /// <summary>
        /// Used only by the worker to log changes of the recorder status.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(NGRecorderBL));

        /// <summary>
        /// background worker
        /// </summary>
        protected BackgroundWorker _recWaiting;

        /// <summary>
        /// target
        /// </summary>
        protected TargetModel _target;
        /// <summary>
        /// true, if recorder is active
        /// </summary>
        protected bool _recorderActive;

        /// <summary>
        /// True, if at least one cycle has been completed
        /// </summary>
        protected bool _oneCycleCompleted;

        /// <summary>
        /// The model of the recorder tool
        /// </summary>
        protected RecorderToolModel _toolModel;

        /// <summary>
        /// The model of the recorder tool
        /// </summary>
        public RecorderToolModel ToolModel
        {
            get { return _toolModel; }
            // Moves the SelectedTargetChanged subscription from the old model to the new one, then
            // calls InitTarget so _target follows the new model's selection; assigning the same
            // instance again does nothing.
            set
            {
                if (_toolModel != value)
                {
                    if (_toolModel != null)
                    {
                        _toolModel.SelectedTargetChanged -= _toolModel_SelectedTargetChanged;
                    }
                    _toolModel = value;
                    if (_toolModel != null)
                    {
                        _toolModel.SelectedTargetChanged += _toolModel_SelectedTargetChanged;
                    }
                    InitTarget();
                }
            }
        }

        /// <summary>
        /// true, if recording was canceled
        /// </summary>
        protected bool cancelationUsed;

        /// <summary>
        /// true, if recording was canceled
        /// </summary>
        public bool CancelationUsed
        {
            get { return cancelationUsed; }
            // Only a real change acts, and only the change to true has side effects: it blocks the
            // caller for 100 ms, asks the worker to cancel and stops the drive recorder. The
            // change to false, made by InitRecorder, just clears the flag. The worker reads this
            // flag before and after uploading, so setting it true makes an upload in progress end
            // as cancelled.
            set 
            { 
                if (cancelationUsed != value)
                {
                    cancelationUsed = value;
                    if (cancelationUsed)
                    {
                        Thread.Sleep(100);
                        if (_recWaiting != null)
                        {
                            // The worker loop checks _recorderActive and cancelationUsed rather
                            // than CancellationPending, so those flags are what actually end it.
                            _recWaiting.CancelAsync();
                            Thread.Sleep(2);
                        }
                        // The drive recorder can only be stopped on a SingleAxisTargetModel; for
                        // other targets only the flags change.
                        if (_target is SingleAxisTargetModel)
                        {
                            var target = (SingleAxisTargetModel)_target;
                            try
                            {
                                target.StopRecorder();
                            }
                            catch (DraleLix.Drive.EASComponents.Recording.RecorderAPIException err)
                            {
                                // A drive recorder error that carries an error object is first
                                // passed to the communication layer's CheckErrorObject and then
                                // shown to the user; the exception does not reach the caller.
                                if ((err.ErrorObject != null) && (target.Communication is SingleAxisCommunication))
                                {
                                    ((SingleAxisCommunication)target.Communication).CheckErrorObject(err.Command, err.ErrorObject);
                                }
                                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(err.Command, err.ErrorMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// true, if recording is still active
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _recorderActive;
            }
        }

        /// <summary>
        /// we prefer the recorder to run in background. We should suspend the recorder from same axis accessing the recording results 
        /// </summary>
        public bool SuspendRecord
        { get; set; }

        /// <summary>
        /// delegate functon for updating recording status
        /// </summary>
        public delegate void UpdateRecordingStatus(RecordStep rc, int total, int current);
        
        /// <summary>
        /// event for updating recording status
        /// </summary>
        public event UpdateRecordingStatus UpdateEvent;

        /// <summary>
        /// event for RecordedDataAccepted event
        /// </summary>
        public event RecordedDataAcceptedDelegate RecordedDataAccepted;

        /// <summary>
        /// When set, it is executed with ToolModel after each successful upload and, in Normal
        /// trigger mode, once more when a run that already had data is stopped.
        /// </summary>
        public IActionBaseExt<RecorderToolModel> DataCopyAction
        { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        public NGRecorderBL()
        {
            SuspendRecord = false;
        }

        /// <summary>
        /// Ends a run from any side: a direct call, the target's RecordingStoppedEvent, or the
        /// target leaving recording mode. It captures whether a run was active before clearing
        /// _recorderActive, so a second call finds the recorder inactive and neither raises another
        /// update nor copies data.
        /// </summary>
        public void StopRecording()
        {
            var recordingStarted = _recorderActive;
            var stop = _recorderActive;
            _recorderActive = false;
            // The tool model's selected target is the fallback when no target has been bound yet.
            if (_target != null)
            {
                _target.IsInRecordingMode = false;
            }
            else if (_toolModel.SelectedTarget != null)
            {
                _toolModel.SelectedTarget.IsInRecordingMode = false;
            }

            // Setting the flag true runs the setter's stop sequence, which blocks this thread for
            // about 100 ms and stops the drive recorder.
            CancelationUsed = true;
            // Dropping the worker reference makes the next InitRecordingWorker build a fresh
            // worker; the old one keeps running until it sees _recorderActive is false and ends as
            // cancelled.
            _recWaiting = null;
            _recorderActive = false;
            ToolModel.IsTargetLocked = false;

            // Once at least one Normal-mode cycle has finished, its data exists, so the stop is
            // reported as a cancel with saved data. Example: Normal mode with the first cycle
            // still running gives Recording_Cancelled; after one upload it gives
            // Recording_CancelledSaveCompleted.
            RecordStep step = RecordStep.Recording_Cancelled;
            if (_oneCycleCompleted && ToolModel.CurrentRecordingSetup != null && ToolModel.CurrentRecordingSetup.TriggerSetup != null && ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == Setup.TriggerMode.Normal)
            {
                step = RecordStep.Recording_CancelledSaveCompleted;
            }
            if (UpdateEvent != null)
            {
                if (stop)
                {
                    UpdateEvent.Invoke(step, 100, 100);
                }
            }

            // A chart whose IsFirstRec is false has already received data in this run; without
            // such a chart there is nothing to copy.
            bool plotValid = _toolModel.DispData.ChartDataList.Values.Where(c => !c.IsFirstRec).FirstOrDefault() != null;
            if (recordingStarted && plotValid && DataCopyAction != null && ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == Setup.TriggerMode.Normal)
            {
                // The copy made at stop time runs with IsNormalStopUpdate set, and every other
                // copy runs with it cleared.
                _toolModel.IsNormalStopUpdate = true;
                DataCopyAction.Execute(ToolModel);
                _toolModel.IsNormalStopUpdate = false;
            }

            if (_toolModel.DispData != null)
            {
                // Resets every chart to the state InitRecorder starts from: waiting for its first
                // record and not in a Normal-mode run.
                foreach (ChartData cd in _toolModel.DispData.ChartDataList.Values)
                {
                    cd.IsFirstRec = true;
                    cd.IsNormalRun = false;
                }
            }
        }

        /// <summary>
        /// Returns true only when the recorder was configured and started and the worker launched.
        /// Any exception, including one caused by a target that is not a SingleAxisTargetModel,
        /// becomes false, and drive API errors are also shown to the user. The one-cycle flag is
        /// cleared first so StopRecording and RecordingComplete judge this run on its own.
        /// </summary>
        public bool InitRecorder()
        {            
            try
            {
                _oneCycleCompleted = false;
                var target = _target as SingleAxisTargetModel;
                // Clearing the flag has no side effects, but it must happen before
                // InitRecordingWorker, because the worker's upload step ends as cancelled while
                // the flag is true.
                CancelationUsed = false;
                ///read recording setup from tool model
                Setup.RecordingSetup recSetup = _toolModel.RecordingSetups[_target];                
                ////initialize recording setup for current target
                var ngRecSetup = new DraleLix.Drive.EASComponents.Recording.RecordingSetup()
                {
                    RecordingDuration = recSetup.RecordingDuration,
                    RecordingLength = recSetup.RecordingLength,
                    SamplingTime = recSetup.SamplingTime
                };
                RecordingSetup ngRecorderSetup = ngRecSetup;
                // SignalData is emptied before filling, so only the signals of the tool model's
                // setup reach the drive.
                ngRecorderSetup.SignalData.Clear();
                // Each signal takes AxisId or SocketId from the same AxisOrSocketIndex, depending
                // on which flag its metadata sets. Example: AxisRelated with index 2 gives AxisId
                // 2 and SocketId null; a signal with neither flag gets both null.
                foreach (Setup.SignalSetup sig in recSetup.GetSignalList())
                {
                    var sigInfo = new RecorderSignalSetup()
                    {
                        AxisId = sig.MetaData.AxisRelated ? (int?)sig.AxisOrSocketIndex : null,
                        SocketId = sig.MetaData.SocketRelated ? (int?)sig.AxisOrSocketIndex : null,
                        SignalMetaData = sig.MetaData.Clone()
                    };
                    ngRecorderSetup.SignalData.Add(sigInfo);
                }
                
                ngRecorderSetup.TimeResolution = recSetup.TimeResolution;
                // Slope and mode move between the tool model's enums and the drive's enums by
                // numeric value, so both enum pairs must keep the same numbering: the member with
                // value 1 in one becomes the member with value 1 in the other.
                int slopeInt = (int)recSetup.TriggerSetup.SlopeType;
                int modeInt = (int)recSetup.TriggerSetup.TrigMode;
                ngRecorderSetup.TriggerSetup = new TriggerSetup()
                {
                    Delay = recSetup.TriggerSetup.Delay,
                    High = recSetup.TriggerSetup.High,
                    Low = recSetup.TriggerSetup.Low,
                    SetupType = recSetup.TriggerSetup.Type,
                    SlopeType = (TriggerSlope)slopeInt,
                    TriggerMode = (TriggerMode)modeInt
                };
                // A trigger signal is sent only for a real trigger type with a signal chosen. Its
                // metadata is rebuilt field by field, and the axis or socket id is picked the same
                // way as for the recorded signals.
                if (recSetup.TriggerSetup.Type != TriggerSetupType.NO_TRIGGER &&
                    recSetup.TriggerSetup.TriggerSignal != null)
                {
                    ///fill-in with dummy data, prevent recorder comparing against null values
                    var MetaData = new SignalMetaData()
                    {
                        NameGroup = recSetup.TriggerSetup.TriggerSignal.MetaData.NameGroup,
                        Name = recSetup.TriggerSetup.TriggerSignal.MetaData.Name,
                        SignalIndex = recSetup.TriggerSetup.TriggerSignal.MetaData.SignalIndex,
                        SignalSize = recSetup.TriggerSetup.TriggerSignal.MetaData.SignalSize,
                        SignalType = recSetup.TriggerSetup.TriggerSignal.MetaData.SignalType,
                        AxisRelated = recSetup.TriggerSetup.TriggerSignal.MetaData.AxisRelated,
                        SocketRelated = recSetup.TriggerSetup.TriggerSignal.MetaData.SocketRelated
                    };
                    ngRecorderSetup.TriggerSetup.TriggerSignal =
                        new RecorderSignalSetup
                        {
                            SignalMetaData = MetaData,
                            AxisId = MetaData.AxisRelated ? (int?)recSetup.TriggerSetup.TriggerSignal.AxisOrSocketIndex : null,
                            SocketId = MetaData.SocketRelated ? (int?)recSetup.TriggerSetup.TriggerSignal.AxisOrSocketIndex : null
                        };
                }

                bool ok;
                try
                {
                    // A false result or any exception while configuring returns before
                    // StartRecording, so the recorder is not started on a failed configuration.
                    ok = target.ConfigureRecording(ngRecorderSetup);
                    if (!ok) return false;
                }
                catch (DraleLix.Drive.EASComponents.Recording.RecorderAPIException err)
                {
                    if ((err.ErrorObject != null) && (target.Communication is SingleAxisCommunication))
                    {
                        ((SingleAxisCommunication)target.Communication).CheckErrorObject(err.Command, err.ErrorObject);
                    }
                    ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(err.Command, err.ErrorMessage);
                    return false;
                }
                catch
                {
                    return false;
                }
                
                // If StartRecording fails, the method returns without starting the worker.
                // InitializeUnits runs after the start, so the volt and current factors are read
                // for this run.
                ok = target.StartRecording();
                if (!ok) return false;
                InitializeUnits();

                // Charts are marked as waiting for their first record, and only Normal trigger
                // mode flags them as a continuous run; StopRecording clears both flags again.
                if (_toolModel.DispData != null)
                {
                    foreach (ChartData cd in _toolModel.DispData.ChartDataList.Values)
                    {
                        cd.IsFirstRec = true;
                        if (_toolModel.CurrentRecordingSetup.TriggerSetup != null && _toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == Setup.TriggerMode.Normal)
                        {
                            cd.IsNormalRun = true;
                        }
                    }
                }

                // Starts the status-polling worker; from here on the run ends through
                // RecordingComplete or StopRecording.
                InitRecordingWorker();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads two drive values and sets the volt and RMS-current factors used for display. The
        /// volt factor is reset to 1.0 first, so a failed command leaves a neutral value, while the
        /// current factor keeps the previous run's value if its command fails.
        /// </summary>
        void InitializeUnits()
        {
            _toolModel.DispData.RecordingData.VoltUnitFactor = 1.0;
            if (SendCommand("WS[30]", out string input, 500))
            {
                // A reply that does not parse leaves val at 0, which selects the 3085 factor
                // below.
                uint val = 0;

                try
                {
                    val = Convert.ToUInt32(input);
                }
                catch (Exception) { }

                // Bits 18 to 20 of the reply select the factor. Example: reply 524288 (bit 19 set)
                // gives (524288 >> 18) & 7 = 2, so 696; reply 0 gives 0, so 3085.
                long vd = ((val >> 18) & 7);
                if ((vd == 2) || (vd == 3))     //falcon or eagle, using double words
                {
                    _toolModel.DispData.RecordingData.VoltUnitFactor = 696;
                }
                else
                {
                    _toolModel.DispData.RecordingData.VoltUnitFactor = 3085;
                }
            }
            
            if (SendCommand("CA[28]", out input, 500))
            {
                // Unlike the first read, a reply that does not parse leaves val at 1, which
                // selects factor 1.
                uint val = 1;

                try
                {
                    // Only the low three bits count. Example: reply 10 gives 10 & 7 = 2, so the
                    // factor becomes 1/sqrt(1.5), about 0.8165; reply 5 gives 5, so the factor is
                    // 1.
                    val = Convert.ToUInt32(input) & 7;
                }
                catch { }

                if ((val == 0) || (val == 2))
                {
                    _toolModel.DispData.RecordingData.FilteredRMS_CurrentFactor = (1 / Math.Sqrt(1.5));
                }
                else
                {
                    _toolModel.DispData.RecordingData.FilteredRMS_CurrentFactor = 1;
                }
            }
        }

        /// <summary>
        /// If the bound target leaves recording mode while a run is active, the run is stopped as
        /// if cancelled. StopRecording clears _recorderActive before it clears IsInRecordingMode,
        /// so a notification raised by that change finds the recorder inactive and does not stop
        /// again.
        /// </summary>
        void TargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsInRecordingMode":
                    if (_recorderActive && !((TargetModel)sender).IsInRecordingMode)
                    {
                        StopRecording();
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Re-arms the drive recorder for the next cycle of a Normal-trigger run without rebuilding
        /// the setup. It refuses once the run was cancelled and returns false if either command
        /// fails; RecordingComplete answers a false result by tearing the run down.
        /// </summary>
        bool InitRecorderAuto()
        {
            if (cancelationUsed)
                return false;
            string cmd = "RR=0";
            if (!SendCommand(cmd, out _))
                return false;
            // RR=0 must succeed before the arming value is sent. The value 2 replaces 3 whenever
            // the trigger setup is missing, is IMMEDIATE, or has ImmediateInvoked set.
            cmd = "RR=3";
            var triggerSetup = _toolModel.RecordingSetups[_target].TriggerSetup;
            if (triggerSetup == null || triggerSetup.Type == TriggerSetupType.IMMEDIATE || triggerSetup.ImmediateInvoked)
                cmd = "RR=2";
            if (!SendCommand(cmd, out _))
                return false;

            // Reuses the worker still held in _recWaiting, so _recorderActive keeps its value.
            InitRecordingWorker();
            return true;
        }

        /// <summary>
        /// A worker is created, wired and _recorderActive set only while _recWaiting is null; a
        /// re-arm reuses the existing worker and its handlers, so they are not attached twice.
        /// RecordingStoppedEvent is attached on every call and detached in RecordingComplete, which
        /// keeps one subscription per run.
        /// </summary>
        void InitRecordingWorker()
        {
            if (_recWaiting == null)
            {
                _recWaiting = new BackgroundWorker();
                _recWaiting.DoWork += new DoWorkEventHandler(WaitForRecodingFinish);
                _recWaiting.WorkerSupportsCancellation = true;
                _recWaiting.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RecordingComplete);
                _recWaiting.WorkerReportsProgress = true;
                _recWaiting.ProgressChanged += RecordingProgressChanged;
                _recorderActive = true;
            }

            // The -= in RecordingComplete removes this handler even though it uses a new delegate
            // instance, because delegates with the same target and method compare equal.
            if (_target is SingleAxisTargetModel)
            {
                (_target as SingleAxisTargetModel).RecordingStoppedEvent += new EventHandler(Target_RecordingStoppedEvent);
            }
            // WaitForRecodingFinish runs on a thread-pool thread; progress and completion come
            // back through RecordingProgressChanged and RecordingComplete.
            _recWaiting.RunWorkerAsync(this);
        }

        /// <summary>
        /// Polls the recorder until it reports DONE, then uploads the samples once and hands them
        /// to the UI dispatcher. e.Result is 0 on success and 1 on an upload or API failure. It
        /// stays null when the recorder reports FAILED, and RecordingComplete treats null like 1.
        /// Leaving early because _recorderActive or cancelationUsed changed sets e.Cancel.
        /// </summary>
        void WaitForRecodingFinish(object sender, DoWorkEventArgs e)
        {
            const int maxMS = 300;      //maximal wait time for check recorder status

            var target = _target as SingleAxisTargetModel;
            int result = 0;
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                RecordingStatus recordingStatus = RecordingStatus.NOT_STARTED;
                RecordingStatus lastStatus = RecordingStatus.NOT_STARTED;
                log.Debug($"Initial recording status set to {recordingStatus}");
                // The duration is multiplied by 1000 so it matches the millisecond sleeps below.
                double duration = ToolModel.CurrentRecordingSetup.RecordingDuration * 1000;
                //frequency for main loop - check recorder status
                int delay = Convert.ToInt32(duration / 30);
                // Example: a 3 s recording gives duration 3000, delay 100 and cycleDelay 3;
                // cycleCount then runs 0, 100, 200, 300, and the status is read when it is 0, 300,
                // 600, so on every third pass. A 20 s recording gives 666, clamped to delay 300
                // and cycleDelay 1, so every pass reads the status.
                if (delay < 5)
                    delay = 5;
                else if (delay > maxMS)
                    delay = maxMS;
                //frequency for check recorder status
                int cycleDelay = Convert.ToInt32(maxMS) / delay;

                int cycleCount = 0;
                int currTime = 0;
                do
                {
                    // A _recorderActive cleared by StopRecording or RecordingComplete ends the
                    // worker as cancelled.
                    if ((worker != null) && !_recorderActive)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // While SuspendRecord is set the loop only sleeps: no status is read and no
                    // progress is reported.
                    if (!SuspendRecord)
                    {
                        if (cycleCount % cycleDelay == 0)
                        {
                            recordingStatus = target.GetRecordingStatus();

                            if (recordingStatus != lastStatus)
                            {
                                lastStatus = recordingStatus;
                                log.Debug($"Recording status changed to {recordingStatus}");
                            }
                        }

                        cycleCount += delay;
                        switch (recordingStatus)
                        {
                            case RecordingStatus.NOT_STARTED:
                                _recWaiting.ReportProgress(0, RecordStep.Recording_Start);
                                break;
                            // Progress is estimated from the time spent in RECORDING, not read
                            // from the drive. Example: duration 3000 and 15 passes of 100 ms give
                            // currTime 1500, so 50 %; the value can pass 100 if the drive takes
                            // longer than the set duration.
                            case RecordingStatus.RECORDING:
                                currTime += delay;
                                _recWaiting.ReportProgress(
                                    Convert.ToInt32((currTime / duration) * 100),
                                    RecordStep.Recording_PreProcess);
                                break;
                            // FAILED returns without setting e.Result, so the completion handler
                            // sees null and tears the run down.
                            case RecordingStatus.FAILED:
                                _recWaiting.ReportProgress(0, RecordStep.Recording_Failed);
                                return;
                            default:
                                //nothing to do
                                break;
                        }
                    }

                    // Sleeps once per pass, also while suspended; the loop ends only when the last
                    // status read was DONE.
                    Thread.Sleep(delay);
                } while (recordingStatus != RecordingStatus.DONE);

                // Recording_Cleanup marks the switch from recording to uploading; upload progress
                // arrives later through comm_AcceptResultEvent with the same step.
                if (_recWaiting != null)
                {
                    _recWaiting.ReportProgress(0, RecordStep.Recording_Cleanup);
                }

                //recording finished, upload results
                if (_toolModel.RecordingSetups[_target].UploadResults)
                {
                    // While SuspendRecord is set, the upload waits in 300 ms steps. Once it is
                    // cleared, the upload runs once and break leaves the loop; cancellation is
                    // checked before and after the upload.
                    while (true)
                    {
                        if ((worker != null) && !_recorderActive)
                        {
                            e.Cancel = true;
                            return;
                        }
                        if (!SuspendRecord)
                        {
                            if (CancelationUsed)
                            {
                                e.Cancel = true;
                                return;
                            }
                            // The AcceptResultEvent handler is attached only around the upload, so
                            // its progress reports come from this upload.
                            target.AcceptResultEvent += comm_AcceptResultEvent;
                            // Unit factors are refreshed just before the upload, so they match the
                            // drive's settings at that moment.
                            AdjustUnitFactors();
                            var data = target.UploadRecordingData();

                            if (CancelationUsed)
                            {
                                e.Cancel = true;
                                return;
                            }

                            ///check if valid
                            if (data != null)
                            {
                                // The samples are written on the UI dispatcher at Background
                                // priority. The x values start at 0 and grow by TimeResolution
                                // times SamplingTime, one per sample in data.Data[0]; for example,
                                // TimeResolution 2 and SamplingTime 0.0005 give 0, 0.001, 0.002.
                                // Every uploaded signal then gets these x values, found in
                                // SignalDataList by its key.
                                System.Action applyData = () =>
                                {
                                    double time = 0;
                                    var xData = new List<double>();
                                    _toolModel.SelectedResolution = new StringDouble { value = _toolModel.CurrentRecordingSetup.TimeResolution * _toolModel.CurrentRecordingSetup.SamplingTime };
                                    var resolution = _toolModel.SelectedResolution.value;
                                    for (int sample = 0; sample < data.Data[0].Length; sample++)
                                    {
                                        xData.Add(time);
                                        time += resolution;
                                    }
                                    foreach (var signal in data.Data)
                                    {
                                        _toolModel.DispData.RecordingData.SignalDataList[signal.Key].DataCollection.SetData(xData, signal.Value.ToList());
                                    }
                                };
                                DispatchService.Invoke(applyData, DispatcherPriority.Background);
                            }
                            else
                            {
                                // A null upload counts as a failed upload: the step is reported
                                // and e.Result becomes 1.
                                if (_recWaiting != null)
                                {
                                    _recWaiting.ReportProgress(0, RecordStep.Recording_UploadFailed);
                                }
                                result = 1;
                            }
                            target.AcceptResultEvent -= comm_AcceptResultEvent;
                            break;
                        }
                        Thread.Sleep(maxMS);
                    }
                }
            }
            catch (DraleLix.Drive.EASComponents.Recording.RecorderAPIException err)
            {
                // API errors are reported the same way as in InitRecorder, and then the run is
                // marked failed with e.Result 1.
                if ((err.ErrorObject != null) && (target.Communication is SingleAxisCommunication))
                {
                    ((SingleAxisCommunication)target.Communication).CheckErrorObject(err.Command, err.ErrorObject);
                }
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(err.Command, err.ErrorMessage);
                if (_recWaiting != null)
                {
                    _recWaiting.ReportProgress(0, RecordStep.Recording_Failed);
                }
                result = 1;
            }
            catch (TimeoutException err)
            {
                // A timeout carries a signal index in its message. When the message parses and the
                // index is inside the setup's signal list, that signal's name goes into the
                // warning. Example: message 2 with four signals names the third signal, while
                // message 7 or non-numeric text leaves the name empty.
                string signalList = "";
                var recSetup = _toolModel.RecordingSetups[_target];
                var sigTimeout = recSetup.GetSignalList();
                if (Int32.TryParse(err.Message, out int index))
                {
                    if (sigTimeout.Count > index)
                    {
                        signalList = sigTimeout[index].Name;
                    }
                }
                ErrorDispatchingService.Instance.ShowErrorMessage(
                ErrorProcessing.MessageCategoryEnum.Warning, true, "RecorderTimeOut", signalList);
                if (_recWaiting != null)
                {
                    _recWaiting.ReportProgress(0, RecordStep.Recording_Failed);
                }
                result = 1;
            }
            catch
            {
                // Any other exception is reported as a failed recording with e.Result 1; nothing
                // is rethrown, so the completion handler gets no error.
                if (_recWaiting != null)
                {
                    _recWaiting.ReportProgress(0, RecordStep.Recording_Failed);
                }
                result = 1;
            }
            e.Result = result;
        }

        /// <summary>
        /// Relays the drive's upload progress. The sender must be a boxed int, which is reported as
        /// the percentage with Recording_Cleanup.
        /// </summary>
        void comm_AcceptResultEvent(object sender, EventArgs e)
        {
            if (_recWaiting != null)
            {
                _recWaiting.ReportProgress((int)sender, RecordStep.Recording_Cleanup);
            }
        }

        /// <summary>
        /// Runs on the synchronization context captured when RunWorkerAsync was called and turns
        /// each step into an UpdateEvent call with a total and a current value. Cleanup,
        /// UploadCompleted and PreProcess pass the percentage over a total of 100. UploadFailed,
        /// Cancelled and Failed report 100 of 100, and any other step, such as Recording_Start,
        /// reports 0 of 0. Reports without a step are dropped.
        /// </summary>
        void RecordingProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null)
            {
                RecordStep step = (RecordStep)e.UserState;
                if (UpdateEvent != null)
                {
                    if (step == RecordStep.Recording_Cleanup || step == RecordStep.Recording_UploadCompleted)
                    {
                        UpdateEvent.Invoke(step, 100, e.ProgressPercentage);
                    }
                    else if (step == RecordStep.Recording_UploadFailed || step == RecordStep.Recording_Cancelled || step == RecordStep.Recording_Failed)
                    {
                        UpdateEvent.Invoke(step, 100, 100);
                    }
                    else if (step == RecordStep.Recording_PreProcess)
                    {
                        UpdateEvent.Invoke(step, 100, e.ProgressPercentage);
                    }
                    else
                    {
                        UpdateEvent.Invoke(step, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the end of each worker run, which is cancelled, failed or uploaded. Every path
        /// except a successful Normal-mode re-arm clears _recWaiting, _recorderActive, the target's
        /// recording mode and the target lock. The finally block always sets UploadResults back to
        /// true and records the trigger mode of the finished run.
        /// </summary>
        public void RecordingComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // remove stop event handler
                if (_target is SingleAxisTargetModel)
                {
                    (_target as SingleAxisTargetModel).RecordingStoppedEvent -= new EventHandler(Target_RecordingStoppedEvent);
                }

                // if recording was cancelled, give update event and terminate
                if (e.Cancelled || cancelationUsed)
                {
                    // After at least one complete Normal-mode cycle, the cancel is reported as
                    // keeping the saved data, and the time signal is added first if the setup asks
                    // for it.
                    if (UpdateEvent != null)
                    {
                        if (_oneCycleCompleted && ToolModel.CurrentRecordingSetup != null && ToolModel.CurrentRecordingSetup.TriggerSetup != null && ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == Setup.TriggerMode.Normal)
                        {
                            if (ToolModel.CurrentRecordingSetup.AddTimeSignal)
                            {
                                CreateTimeSignal(_toolModel);
                            }
                            UpdateEvent.Invoke(RecordStep.Recording_CancelledSaveCompleted, 100, 100);
                        }
                        else
                        {
                            UpdateEvent.Invoke(RecordStep.Recording_Cancelled, 100, 100);
                        }
                    }
                    _recWaiting = null;
                    _recorderActive = false;
                    _target.IsInRecordingMode = false;
                    ToolModel.IsTargetLocked = false;
                    return;
                }

                // Only runs that were not cancelled get here, so reading e.Result does not throw.
                // Null (FAILED status) and 1 (upload or API failure) both end the run without
                // copying data.
                if (e.Result == null || ((int)e.Result == 1))
                {
                    _target.IsInRecordingMode = false;
                    _recWaiting = null;
                    _recorderActive = false;
                    ToolModel.IsTargetLocked = false;
                    return;
                }

                /// register upload process complete
                if (DataCopyAction != null)
                {
                    // The uploaded data is passed on before UpdateEvent announces completion.
                    DataCopyAction.Execute(ToolModel);
                }

                // add time signal for plots
                if (ToolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != Setup.TriggerMode.Normal && ToolModel.CurrentRecordingSetup.AddTimeSignal)
                {
                    // In Normal mode the time signal is added only when the run ends by a cancel
                    // after a completed cycle, not after each upload.
                    CreateTimeSignal(_toolModel);
                }

                if (UpdateEvent != null)
                {
                    UpdateEvent.Invoke(RecordStep.Recording_UploadCompleted, 100, 100);
                }

                // A Normal-trigger run keeps cycling. After a successful upload, and if the run
                // has not been stopped meanwhile, the recorder is re-armed on the same worker and
                // _oneCycleCompleted is set so a later stop keeps the data. Any other trigger mode
                // ends after one upload.
                if (_toolModel.RecordingSetups[_target].TriggerSetup.TrigMode == Setup.TriggerMode.Normal)
                {
                    if ((int)e.Result == 0 && _recorderActive)
                    {
                        _oneCycleCompleted = true;
                        if (!InitRecorderAuto())
                        {
                            _recorderActive = false;
                            _target.IsInRecordingMode = false;
                            ToolModel.IsTargetLocked = false;
                            _recWaiting = null;
                        }
                    }
                    else
                    {
                        _recorderActive = false;
                        _target.IsInRecordingMode = false;
                        ToolModel.IsTargetLocked = false;
                        _recWaiting = null;
                    }
                }
                else
                {
                    _recorderActive = false;
                    _target.IsInRecordingMode = false;
                    ToolModel.IsTargetLocked = false;
                    _recWaiting = null;
                }
            }
            catch
            {
                // An exception anywhere in the handler still releases the target and ends the run.
                _recorderActive = false;
                _target.IsInRecordingMode = false;
                ToolModel.IsTargetLocked = false;
                _recWaiting = null;
            }
            finally
            {
                // A run made with UploadResults false skips the upload only once; the flag is back
                // to true for the next run.
                if (!_toolModel.RecordingSetups[_target].UploadResults)
                {
                    _toolModel.RecordingSetups[_target].UploadResults = true;
                }
                // With no trigger setup, the last run counts as Manual.
                _toolModel.LastRunTriggerMode = _toolModel.RecordingSetups[_target].TriggerSetup == null ? Setup.TriggerMode.Manual : _toolModel.RecordingSetups[_target].TriggerSetup.TrigMode;
            }
        }

        /// <summary>
        /// Occurs when the selected target has been changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="eventArgs">The <see cref="TargetSelectionEventArgs"/> instance containing the event data.</param>
        void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            InitTarget();
        }

        /// <summary>
        /// Keeps _target in step with the tool model's selected target and moves the
        /// PropertyChanged subscription with it. When the selection becomes null, the old target is
        /// unsubscribed but stays in _target, so later calls keep using it.
        /// </summary>
        private void InitTarget()
        {
            if ((_toolModel.SelectedTarget == null) && (_target != null))
            {
                _target.PropertyChanged -= TargetPropertyChanged;
            }
            else
            {
                if ((_toolModel.SelectedTarget != null) && (_target != _toolModel.SelectedTarget))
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
        }

        /// <summary>
        /// create a new signal, x-axis as time in [sec]
        /// </summary>
        /// <param name="toolModel"></param>
        private void CreateTimeSignal(RecorderToolModel toolModel)
        {
            // The first signal that holds data sets the number of time points; if no signal has
            // data, nothing is added.
            SignalData signal = toolModel.DispData.RecordingData.SignalDataList.FirstOrDefault(s => s.DataCollection.Count > 0);
            if (signal != null)
            {
                double time = 0;
                // Time values are 0, r, 2r and so on, where r is TimeResolution times SamplingTime
                // and is also stored as SelectedResolution. Example: r = 0.001 and 4 samples give
                // 0, 0.001, 0.002, 0.003.
                toolModel.SelectedResolution = new StringDouble { value = toolModel.CurrentRecordingSetup.TimeResolution * toolModel.CurrentRecordingSetup.SamplingTime };
                var resolution = toolModel.SelectedResolution.value;
                var xData = new List<double>();

                for (int cycle = 0; cycle < signal.DataCollection.Count; cycle++)
                {
                    xData.Add(time);
                    time += resolution;
                }

                // The time signal uses the times for both x and y and has empty metadata. It is
                // inserted at index 0 so it comes first and is also listed among the signals not
                // shown.
                var sampleObj = new SignalData();
                sampleObj.DataCollection.SetData(xData, xData);
                sampleObj.SignalMetaData = new SignalMetaData();
                sampleObj.Name = Resources.XAXIS_NAME_TIME;
                toolModel.DispData.RecordingData.SignalDataList.Insert(0, sampleObj);

                toolModel.DispData.UnShownSignalsList.Add(new SignalDisplayDataEx { SignalData = sampleObj, Name = sampleObj.Name });

                // Analysis charts that asked for the x axis get the time signal once; their flags
                // are cleared so a later call does not add it again.
                foreach (AnalysisModel t in toolModel.DispData.RecordingData.AnalysisSignalChartDataList)
                {
                    if (t.IncludeAxisXIntoCollectionOne)
                    {
                        t.CollectionOne.Add(sampleObj);
                        t.IncludeAxisXIntoCollectionOne = false;
                    }

                    if (t.IncludeAxisXIntoCollectionTwo)
                    {
                        t.CollectionTwo.Add(sampleObj);
                        t.IncludeAxisXIntoCollectionTwo = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the position and velocity display units and scale factors from the drive, on the
        /// worker thread, before each upload. Each value starts at its neutral default,
        /// NoConversion or 1.0, and keeps it when a command fails or its reply does not parse.
        /// </summary>
        private void AdjustUnitFactors()
        {
            _toolModel.DispData.RecordingData.PositionDisplayUnits = PositionDisplayUnits.NoConversion;
            if (SendCommand("ZI[3]", out string input, 500) && int.TryParse(input, out int value))
            {
                _toolModel.DispData.RecordingData.PositionDisplayUnits = (PositionDisplayUnits)value;
            }
            _toolModel.DispData.RecordingData.VelocityDisplayUnits = VelocityDisplayUnits.NoConversion;
            if (SendCommand("ZI[4]", out input, 500) && int.TryParse(input, out value))
            {
                _toolModel.DispData.RecordingData.VelocityDisplayUnits = (VelocityDisplayUnits)value;
            }

            _toolModel.DispData.RecordingData.PositionUnitFactor = 1.0;
            // Each factor comes from two replies, an integer part and a fraction part, combined by
            // UU_Utils.Int32ToDouble. Both replies must arrive and parse, and a result of 0.0 is
            // replaced by 1.0 so the factor is never 0.
            if (SendCommand("ZI[21]", out input, 500) && int.TryParse(input, out value))
            {
                if (SendCommand("ZI[22]", out input, 500) && int.TryParse(input, out int fraction))
                {
                    var factor = UU_Utils.Int32ToDouble(value, fraction);
                    _toolModel.DispData.RecordingData.PositionUnitFactor = factor == 0.0 ? 1.0 : factor;
                }
            }
            _toolModel.DispData.RecordingData.VelocityUnitFactor = 1.0;
            if (SendCommand("ZI[23]", out input, 500) && int.TryParse(input, out value))
            {
                if (SendCommand("ZI[24]", out input, 500) && int.TryParse(input, out int fraction))
                {
                    var factor = UU_Utils.Int32ToDouble(value, fraction);
                    _toolModel.DispData.RecordingData.VelocityUnitFactor = factor == 0.0 ? 1.0 : factor;
                }
            }
        }

        /// <summary>
        /// A stop signalled by the drive during a run ends it the same way as a stop from the user.
        /// </summary>
        void Target_RecordingStoppedEvent(object sender, EventArgs e)
        {
            StopRecording();
        }
    
        /// <summary>
        /// Sends a command to the bound target, which must be a SingleAxisTargetModel because the
        /// cast throws otherwise, and returns the drive's reply in input. On failure the drive
        /// error is shown to the user here, so callers only check the result. ml is passed through
        /// and defaults to 2500, while the calls in this class pass 500.
        /// </summary>
        protected bool SendCommand(string output, out string input, int ml = 2500)
        {
            bool ret = ((SingleAxisTargetModel)_target).SendCommandCheckErr(output, out input, out string err, ml);
            if (!ret)
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(output, err);
            }
            return ret;
        }

        public void Dispose()
        {
        }
    }
}
