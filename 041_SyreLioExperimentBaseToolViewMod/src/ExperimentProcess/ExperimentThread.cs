/*
 * Runs one experiment on a BackgroundWorker and drives it from the state changes of the experiment
 * process. Start assigns the runtime model, which shares this object's ManualResetEvent and
 * subscribes the state handler, then creates the executor and launches the worker. The worker runs
 * the before-experiment step and the test-process step, and runs the after-experiment step in its
 * finally block. State changes resume, pause or stop the executor and set or reset the shared
 * event. On completion the data file is closed, the handler detached, the state reset to
 * NotStarted and a status message chosen from the final state.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Main.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess
{
    #region ExperimentThread class

    public abstract class ExperimentThread
    {
        /// <summary>
        /// Starts unsignalled and is handed to every non-null runtime model assigned through
        /// RuntimeModel, so code holding that model can wait on it. PauseRunning resets it, while
        /// resume, stop, stop-and-continue and a stop request set it.
        /// </summary>
        private ManualResetEvent _resetEvent = new ManualResetEvent(false);

        private ExperimentRuntimeModel _runtimeModel;
        public ExperimentRuntimeModel RuntimeModel
        {
            get
            {
                return _runtimeModel;
            }
            // A non-null model also receives the shared reset event and switches ExperimentModel
            // to its experiment, which moves the StateChanged subscription. Assigning null keeps
            // the previous ExperimentModel and its subscription.
            set
            {
                _runtimeModel = value;
                if (_runtimeModel != null)
                {
                    _runtimeModel.ResetEvent = _resetEvent;
                    ExperimentModel = _runtimeModel.ExperimentModel;
                }
            }
        }

        private ExperimentProcessExecutor _experimentExecutor;
        public ExperimentProcessExecutor ExperimentExecutor
        {
            get
            {
                return _experimentExecutor;
            }
            set
            {
                _experimentExecutor = value;
            }
        }

        private ExperimentBaseModel _experimentModel;
        public ExperimentBaseModel ExperimentModel
        {
            get
            {
                return _experimentModel;
            }
            // The handler is removed from the old process before it is added to the new one, so
            // only one process drives this thread. Assigning the same instance again does nothing,
            // which keeps the handler from being attached twice.
            set
            {
                if (_experimentModel != value)
                {
                    if (_experimentModel != null && _experimentModel.ExperimentProcess != null)
                    {
                        _experimentModel.ExperimentProcess.StateChanged -= experiment_StateChanged;
                    }
                    _experimentModel = value;

                    if (_experimentModel != null && _experimentModel.ExperimentProcess != null)
                    {
                        _experimentModel.ExperimentProcess.StateChanged += experiment_StateChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Returns without effect for a null model. If OnBeforeStartRunning refuses, the runtime
        /// model is already assigned and the handler subscribed, but no executor or worker is
        /// created. The executor is built before the state is set to Running, so that the Running
        /// case of the state handler can reach it.
        /// </summary>
        public void Start(ExperimentRuntimeModel runtimeModel)
        {
            if (runtimeModel == null)
            {
                return;
            }

            RuntimeModel = runtimeModel;

            if (!OnBeforeStartRunning())
            {
                return;
            }

            ExperimentExecutor = new ExperimentProcessExecutor(runtimeModel, CreateProcessProgressManager(runtimeModel));
            if (ExperimentModel.ExperimentProcess != null)
            {
                // Cleared again in the finally block of worker_DoWork when the worker ends.
                ExperimentModel.ExperimentProcess.IsThreadRunning = true;
            }
            SetState(ExperimentState.Running);
            RunWorker();
        }

        /// <summary>
        /// Runs on the worker thread: the before-experiment step first, then the test-process step
        /// wrapped in a TestListProcessCommandStep. The after-experiment step is not in this list;
        /// worker_DoWork runs it separately so that it also runs when these steps throw.
        /// </summary>
        protected void ExecuteExperiment()
        {
            IList<ICommandStep> commandSteps = new List<ICommandStep>();

            // push steps to Execute
            commandSteps.Add(GetBeforeExperimentCommandStep());
            commandSteps.Add(new TestListProcessCommandStep(GetTestProcessCommandStep()));

            ExperimentExecutor.RunCommandSteps(commandSteps);
        }

        /// <summary>
        /// Reads through ExperimentModel and its process without a null check, unlike SetState,
        /// which skips silently when either is null.
        /// </summary>
        protected ExperimentState GetState()
        {
            return ExperimentModel.ExperimentProcess.ExperimentState;
        }

        protected void SetState(ExperimentState state)
        {
            if (ExperimentModel != null && ExperimentModel.ExperimentProcess != null)
            {
                ExperimentModel.ExperimentProcess.ExperimentState = state;
            }
        }

        protected abstract ICommandStep GetBeforeExperimentCommandStep();
        protected abstract ICommandStep GetTestProcessCommandStep();
        protected abstract ICommandStep GetAfterExperimentCommandStep();

        #region Virtual Methods

        protected virtual bool OnBeforeStartRunning()
        {
            return true;
        }

        /// <summary>
        /// Opens or reopens the data file before execution resumes. On failure it sets the state to
        /// Error and returns false, so ResumeRunning neither sets the event nor restarts the
        /// executor.
        /// </summary>
        protected virtual bool OnResumeRunning()
        {
            if (!OpenExperimentDataFile(RuntimeModel))
            {
                RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Error;
                return false;
            }

            return true;
        }

        protected virtual void OnPauseRunning()
        {
            CloseFiles();
        }

        protected virtual void OnStopRunning()
        {
            CloseFiles();
        }

        /// <summary>
        /// The open flag is cleared before the writer is closed, and the close runs under
        /// ExperimentDataFileLocker so it does not overlap other code holding that lock. Any
        /// exception is logged as a warning and swallowed, so pausing or stopping goes on.
        /// </summary>
        protected virtual void CloseFiles()
        {
            try
            {
                if (RuntimeModel.IsExperimentDataOpen)
                {
                    RuntimeModel.IsExperimentDataOpen = false;
                    lock (RuntimeModel.ExperimentDataFileLocker)
                    {
                        RuntimeModel.ExperimentDataWriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Cannot close files at experiment end", ex);
            }
        }

        protected abstract string GetThreadName();

        #endregion Virtual Methods

        /// <summary>
        /// Maps the new state to an action: Running resumes; Paused pauses; NotStarted, Stopping,
        /// Stopped and Error stop; StoppingAndContinue only sets the event. RequestStop and
        /// RequestPause move to Stopping or Paused through SetState only when the executor allows
        /// it. Exceptions go to ExperimentUtils.HandleError.
        /// </summary>
        private void experiment_StateChanged(object sender, EventArgs e)
        {
            try
            {
                switch (RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState)
                {
                    case ExperimentState.Running:
                        ResumeRunning();
                        break;
                    case ExperimentState.Paused:
                        PauseRunning();
                        break;
                    case ExperimentState.NotStarted:
                    case ExperimentState.Stopping:
                    case ExperimentState.Stopped:
                    case ExperimentState.Error:
                        StopRunning();
                        break;
                    case ExperimentState.StoppingAndContinue:
                        StopAndContniueRunning();
                        break;
                    case ExperimentState.RequestStop:
                        TryStop();
                        // Set even when TryStop declines, so anything waiting on the event is
                        // released.
                        _resetEvent.Set();
                        break;
                    case ExperimentState.RequestPause:
                        TryPause();
                        break;
                }
            }
            catch (Exception ex)
            {
                ExperimentUtils.HandleError(ex, RuntimeModel);
            }
        }

        /// <summary>
        /// Runs on the pool thread supplied by the BackgroundWorker. An unnamed thread is given the
        /// GetThreadName value, which then appears in the log lines; a thread that already has a
        /// name keeps it.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string threadName = Thread.CurrentThread.Name;
                if (string.IsNullOrEmpty(threadName))
                {
                    threadName = Thread.CurrentThread.Name = GetThreadName();
                }

                log.Info(string.Format("Starting {0} experiment for target {1}", threadName, RuntimeModel.SelectedTarget));
                log.Debug(string.Format("{0} experiment - Starting the worker", threadName));
                ExecuteExperiment();
            }
            catch (Exception ex)
            {
                ExperimentUtils.HandleError(ex, RuntimeModel);
            }
            finally
            {
                // The after-experiment step runs whether the steps finished, were stopped or
                // threw, as long as the model and its process exist. The running and stopping
                // flags are cleared only after that step.
                if (ExperimentModel != null && ExperimentModel.ExperimentProcess != null)
                {
                    var commandStep = GetAfterExperimentCommandStep();
                    var isSucceeded = ExperimentExecutor.RunCommandStep(commandStep, false, true, true);
                    ExperimentModel.ExperimentProcess.IsThreadRunning = false;
                    RuntimeModel.ExperimentModel.ExperimentProcess.IsStopping = false;
                }
            }
        }

        /// <summary>
        /// Runs when the worker finishes. OnStopRunning closes the data file first. The final state
        /// is read before being reset to NotStarted, so the message below still reflects how the
        /// run ended.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                ExperimentState state = ExperimentState.NotStarted;

                // unregister from receiving events from other thread
                OnStopRunning();

                if (ExperimentModel != null && ExperimentModel.ExperimentProcess != null)
                {
                    ExperimentModel.ExperimentProcess.StateChanged -= experiment_StateChanged;
                    state = ExperimentModel.ExperimentProcess.ExperimentState;
                    ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.NotStarted;
                }

                BackgroundWorker worker = sender as BackgroundWorker;
                if (worker != null)
                {
                    worker.DoWork -= worker_DoWork;
                    worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
                }

                // update main progress message
                string statusMessage = string.Empty;
                string progressMessage = string.Empty;

                // Stopping or Stopped gives the stopped messages and Error the error messages. Any
                // other final state counts as completed and also stops the executor with
                // StopProcess(true); Running after the steps returned normally is one example.
                if (state == ExperimentState.Stopped || state == ExperimentState.Stopping)
                {
                    statusMessage = Properties.Resources.StatusMessage_ExperimentStopped;
                    progressMessage = Properties.Resources.ProgressMessage_ExperimentStopped;
                }
                else if (state == ExperimentState.Error)
                {
                    statusMessage = Properties.Resources.StatusMessage_ErrorOccured;
                    progressMessage = Properties.Resources.ProgressMessage_ErrorOccured;
                }
                else
                {
                    statusMessage = Properties.Resources.StatusMessage_ExperimentCompleted;
                    progressMessage = Properties.Resources.ProgressMessage_ExperimentCompleted;
                    if (ExperimentExecutor != null)
                    {
                        ExperimentExecutor.StopProcess(true);
                    }
                }

                MainModel.Instance.StatusModel.PostDefaultMessage(statusMessage);
                ExperimentModel.ExperimentProcess.CurrentProcessProgress.Status = string.Empty;
                ExperimentModel.ExperimentProcess.EntireProcessProgress.Status = progressMessage;
            }
            catch (Exception ex)
            {
                ExperimentUtils.HandleError(ex, RuntimeModel);
            }
        }

        /// <summary>
        /// A new worker is created on each Start. Its two handlers are attached here and detached
        /// in worker_RunWorkerCompleted.
        /// </summary>
        private void RunWorker()
        {
            // create the worker
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// On the first open it builds the path from ExperimentPath and
        /// "&lt;ExperimentName&gt;_Data_&lt;timestamp&gt;.txt", with the timestamp in the invariant
        /// culture. It creates the folder if missing and writes the column headers once. Later
        /// calls reuse the stored path and reopen it without headers. A file that is already open
        /// is left as is. AutoFlush is switched on at every successful return.
        /// </summary>
        private bool OpenExperimentDataFile(ExperimentRuntimeModel runtimeModel)
        {
            if (!runtimeModel.IsExperimentDataCreated)
            {
                runtimeModel.ExperimentDataFilePath =
                Path.Combine(runtimeModel.ExperimentModel.ExperimentSettings.ExperimentPath,
                string.Format("{0}_Data_{1}.txt", runtimeModel.ExperimentName,
                                                DateTime.Now.ToString("yyyy-MM-dd hh_mm_ss", CultureInfo.InvariantCulture)));

                if (!Directory.Exists(runtimeModel.ExperimentModel.ExperimentSettings.ExperimentPath))
                {
                    Directory.CreateDirectory(runtimeModel.ExperimentModel.ExperimentSettings.ExperimentPath);
                }

                runtimeModel.ExperimentDataWriter = OpenFile(runtimeModel.ExperimentDataFilePath);

                // A failed first open leaves IsExperimentDataCreated false, so the next resume
                // builds a new timestamped path instead of reusing this one.
                if (runtimeModel.ExperimentDataWriter == null)
                {
                    runtimeModel.IsExperimentDataCreated = false;
                    return false;
                }
                else
                {
                    WriteExperimentDataColumnsHeaders();
                    runtimeModel.IsExperimentDataCreated = true;
                }
            }
            else if (!runtimeModel.IsExperimentDataOpen)
            {
                runtimeModel.ExperimentDataWriter = OpenFile(runtimeModel.ExperimentDataFilePath);

                if (runtimeModel.ExperimentDataWriter == null)
                {
                    return false;
                }
            }

            (runtimeModel.ExperimentDataWriter as System.IO.StreamWriter).AutoFlush = true;
            runtimeModel.IsExperimentDataOpen = true;

            return true;
        }

        /// <summary>
        /// Opens in append mode, so reopening after a pause continues the same file. Returns null
        /// after reporting any failure. For the two error codes treated as "opened by another
        /// process", the user picks Continue to retry or Stop to get null.
        /// </summary>
        protected StreamWriter OpenFile(string filePath)
        {
            StreamWriter stream = null;
            try
            {
                stream = new StreamWriter(filePath, true);
            }
            catch (IOException ioEx)
            {
                // Keeps only the low 16 bits of the HRESULT (mask 65535), which drops the severity
                // and facility bits, before comparing with 32 and 33.
                var errorcode = Marshal.GetHRForException(ioEx) & ((1 << 16) - 1);
                if (errorcode == 32 || errorcode == 33)
                {
                    log.Warn(String.Format("File {0}  is opened by another process", filePath), ioEx);

                    string title = SyreLio.ExperimentBaseTool.ViewModel.Properties.Resources.OpenFileError_DialogHeader;
                    string message = string.Format(SyreLio.ExperimentBaseTool.ViewModel.Properties.Resources.OpenFileError_DialogMessage, filePath);
                    var result = Core.UI.DynamicDialog.MessagePanel.ShowWarningMessagePanel(title, message,
                                                new Core.UI.DynamicDialog.DialogButtonModel(SyreLio.ExperimentBaseTool.ViewModel.Properties.Resources.ContinueButton, System.Windows.Forms.DialogResult.Retry),
                                                new Core.UI.DynamicDialog.DialogButtonModel(SyreLio.ExperimentBaseTool.ViewModel.Properties.Resources.StopButton, System.Windows.Forms.DialogResult.Abort)
                                            );

                    if (result == System.Windows.Forms.DialogResult.Retry)
                    {
                        // Each Continue recurses once more, so retries go on until the file opens,
                        // another error occurs or the user chooses Stop.
                        stream = OpenFile(filePath);
                    }
                }
                else
                {
                    ExperimentUtils.HandleError(ioEx, RuntimeModel, commandStep: null, errorID: "ExperimentFileFailure",
                                                    referWarningAsError: false, detailsParams: filePath);
                }
            }
            catch (Exception ex)
            {
                ExperimentUtils.HandleError(ex, RuntimeModel, commandStep: null, errorID: "ExperimentFileFailure",
                                                    referWarningAsError: false, detailsParams: filePath);
            }

            return stream;
        }

        /// <summary>
        /// Does nothing by default. It is called only right after a new data file is first created
        /// and its writer stored on the runtime model.
        /// </summary>
        protected virtual void WriteExperimentDataColumnsHeaders() { }

        /// <summary>
        /// When FirstExperimentStepOnResume is null, the executor starts its process from scratch.
        /// Otherwise a progress manager is built with the executor's current manager passed as the
        /// old one, and the process resumes with it.
        /// </summary>
        private void ResumeRunning()
        {
            if (OnResumeRunning())
            {
                _resetEvent.Set();

                if (ExperimentExecutor != null)
                {
                    if (RuntimeModel.FirstExperimentStepOnResume == null)
                    {
                        ExperimentExecutor.StartProcess();
                    }
                    else
                    {
                        IProcessProgressManager processProgressManager = CreateProcessProgressManager(RuntimeModel, ExperimentExecutor.ProcessProgressManager);
                        ExperimentExecutor.ResumeProcess(processProgressManager);
                    }
                }
            }
        }

        /// <summary>
        /// Releases waiters and stops the executor. IsStopping is raised only while the thread
        /// still runs and the state is Stopping; worker_DoWork clears it when the worker ends.
        /// </summary>
        private void StopRunning()
        {
            _resetEvent.Set();
            if (ExperimentExecutor != null)
            {
                ExperimentExecutor.StopProcess(false);
            }

            if (ExperimentModel != null && ExperimentModel.ExperimentProcess != null && (RuntimeModel.ExperimentModel.ExperimentProcess.IsThreadRunning))
            {
                if (RuntimeModel.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.Stopping)
                {
                    RuntimeModel.ExperimentModel.ExperimentProcess.IsStopping = true;
                }
            }
        }

        /// <summary>
        /// Resets the event, so code waiting on it blocks until a resume or stop sets it again. It
        /// then stops the executor and lets OnPauseRunning close the data file.
        /// </summary>
        private void PauseRunning()
        {
            _resetEvent.Reset();
            if (ExperimentExecutor != null)
            {
                ExperimentExecutor.StopProcess(false);
            }

            OnPauseRunning();
        }

        private void StopAndContniueRunning()
        {
            _resetEvent.Set();
        }

        private void TryPause()
        {
            // When the executor cannot pause, the state is left as RequestPause.
            if (ExperimentExecutor != null && ExperimentExecutor.CanPause)
            {
                SetState(ExperimentState.Paused);
            }
        }

        private void TryStop()
        {
            if (ExperimentExecutor != null && ExperimentExecutor.CanStop)
            {
                SetState(ExperimentState.Stopping);
            }
        }

        protected abstract IProcessProgressManager CreateProcessProgressManager(ExperimentRuntimeModel runtimeModel,
                                                                              IProcessProgressManager oldProcessProgressManager = null);
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(ExperimentThread));
    }

    #endregion ExperimentThread class
}
