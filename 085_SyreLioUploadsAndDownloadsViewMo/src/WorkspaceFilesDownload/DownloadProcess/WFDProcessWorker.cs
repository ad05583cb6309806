/*
 * Runs the selected download stages one after another on a BackgroundWorker thread, blocking that
 * thread after each stage starts until the stage reports back. The constructor builds the worker
 * and a map from stage enum to an action. Each action creates the matching stage command, gives it
 * DownloadModel and passes that stage's entry from PagesModels to Execute. DoWork resets
 * _resetEvent, invokes the stage action and waits. The event is set again by the command's
 * StageFinishedEvent handler, by the model's done event when the status is not Closing, or by the
 * exception handler. When the loop ends, the completion handler sets the status to Done, posts a
 * success or error summary unless the run was closing, and detaches the model events that DoWork
 * attached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Common.Logging;
using SyreLio.Core.Base.Enums;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using System.Collections.Generic;
using SyreLio.Core.UI.WPF.ProgressDialog;
namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess
{
    public class WFDProcessWorker
    {
         private static readonly ILog log = LogManager.GetLogger(typeof(WFDProcessWorker));
        /// <summary>
        /// Starts unsignaled; Pause resets it before each stage and Resume sets it, which releases
        /// the WaitOne in DoWork.
        /// </summary>
        private ManualResetEvent _resetEvent = new ManualResetEvent(false);
        #region private methods

        public WFDProcessWorker()
        {
            InitWorker();
            InitActionsByStages();
        }

        /// <summary>
        /// Clears Error and Done on every selected, visible stage so the completion check and the
        /// continue-after-error test see only this run's results; a call while the worker is busy
        /// resets the flags but starts no second run.
        /// </summary>
        public void RunWorkerAsync()
        {
            log.Debug(string.Format("Running automatic tuning worker"));

            // A placeholder Idle stage keeps CurrentStage non-null before the first real
            // stage is picked.
            DownloadModel.CurrentStage = new StageModelDownload(DownloadStageEnum.Idle);

            foreach (StageModelDownload stage in DownloadModel.StagesList)
            {
                if (stage.DownloadThisPhase && stage.IsVisible)
                {
                    stage.Error = false;
                    stage.Done = false;
                    stage.PhaseDownloaded = true;
                }
            }
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs after DoWork returns, including after an exception that DoWork caught. The status
        /// read first tells whether the run was being closed; a Closing status skips the summary
        /// text. Example: two selected stages, one with Error set, give the completed-with-errors
        /// message.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var previousWorkerState = DownloadModel.DownloadStatus;
            DownloadModel.DownloadStatus = ProcessStatusEnum.Done;

            if (previousWorkerState != ProcessStatusEnum.Closing)
            {
                bool hasErrors = false;
                foreach (var slot in DownloadModel.StagesList)
                {
                    if (slot.IsVisible && slot.DownloadThisPhase && slot.Error)
                    {
                        hasErrors = true;
                        break;
                    }
                }
                if (hasErrors)
                {
                    DownloadModel.SetText(new SyreLio.Core.UI.WPF.ProgressDialog.ProgressListItemModel(Resource.DownloadProcessCompletedErrors, StatusDescriptionType.Error));
                }
                else
                {
                    DownloadModel.SetText(new SyreLio.Core.UI.WPF.ProgressDialog.ProgressListItemModel(Resource.DownloadProcessCompletedSuccesfully, StatusDescriptionType.Success));
                }
            }

            // DoWork adds these handlers on every run, so removing them here keeps a later run
            // from receiving each event twice.
            DownloadModel.IsDoneEvent -= DownloadModel_IsDoneEvent;
            DownloadModel.ClosingEvent -= DownloadModel_IsDoneEvent;
            DownloadModel.CurrentStage = null;
        }

        private void Pause()
        {
            _resetEvent.Reset();
        }

        private void Resume()
        {
            _resetEvent.Set();
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = Resource.DownloadThreadName;
                DownloadModel.DownloadStatus = ProcessStatusEnum.Started;
                // One handler serves both events and tells them apart by DownloadStatus.
                DownloadModel.ClosingEvent += DownloadModel_IsDoneEvent;
                DownloadModel.IsDoneEvent += DownloadModel_IsDoneEvent;


                // CancellationPending turns true after the done event calls CancelAsync; the
                // Closing check below ends the loop on a user cancel.
                for (int i = 0; i < DownloadModel.StagesList.Count && !_worker.CancellationPending; i++)
                {
                    if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                        break;

                    StageModelDownload currentStage = DownloadModel.StagesList[i];

                    // Stages that are not selected or are hidden are skipped without touching
                    // CurrentStage.
                    if (currentStage.DownloadThisPhase && currentStage.IsVisible)
                    {

                        DownloadModel.CurrentStage = currentStage;

                        // The headline is looked up by the resource key WFDStage_ followed by the
                        // enum name, for example WFDStage_Firmware.
                        DownloadModel.AddHeadline(Resource.ResourceManager.GetString(
                        string.Format("WFDStage_{0}", (currentStage.Stage).ToString())));
                        // Resetting before the action runs matters: if the command finishes and
                        // calls Resume during Invoke, a reset afterwards would erase that signal
                        // and WaitOne would block. A stage with no entry in _stagesActions throws
                        // KeyNotFoundException, which the catch below handles.
                        Pause();
                        // Perform the actions for each stage
                        _stagesActions[currentStage.Stage].Invoke();

                        // Blocks until stageCommand_StageFinished, DownloadModel_IsDoneEvent or
                        // the catch block calls Resume.
                        _resetEvent.WaitOne();
                        // If the model's current stage is an extended stage reporting
                        // ProcessFailed, the whole run stops with no further check.
                        ExtendedStageModelDownload currentStageError = DownloadModel.CurrentStage as ExtendedStageModelDownload;
                        if (currentStageError != null && currentStageError.ProcessFailed == true)
                            break;
                        if (currentStage.Error)
                        {
                            // WFD_ContinueProcessAfterStageErrors is consulted only when another
                            // selected, visible stage is still neither done nor failed, and, for
                            // an extended stage, only when the error came from the current part.
                            // Example: Firmware fails while UserPrograms is pending, so the check
                            // runs and a false result skips the remaining stages; if Firmware was
                            // the last selected stage, the loop simply ends.
                            if (DownloadModel.StagesList.Any(x => x.DownloadThisPhase && x.IsVisible && x.Done == false && x.Error == false)
                                && (currentStageError == null || currentStageError.CurrentPartError == true))
                            {
                                if (DownloadUtils.WFD_ContinueProcessAfterStageErrors(currentStage.Stage) == false)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so RunWorkerCompleted sees no error object and
                // builds its summary from the stage flags instead.
                log.Error("Exception in DoWork", ex);

                // Mark the running stage as failed so the completion summary reports the error.
                if (DownloadModel != null && DownloadModel.CurrentStage != null)
                    DownloadModel.CurrentStage.Error = true;

                Resume();
            }
        }

        /// <summary>
        /// The finish handler is attached before Execute, so a command that raises
        /// StageFinishedEvent during Execute still resumes the worker. With status Closing the
        /// command is not run.
        /// </summary>
        private void ExecuteStageCommand(object executeParameter)
        {
            if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                return;

            if (currentStageCommand != null)
            {
                currentStageCommand.StageFinishedEvent += new EventHandler(stageCommand_StageFinished);

                //run the stage process that got from the selected stage
                currentStageCommand.Execute(executeParameter);
            }
        }

        /// <summary>
        /// Runs whenever a stage command raises StageFinishedEvent. Removing a new EventHandler
        /// works because delegates with the same target and method compare equal, so a command that
        /// raises the event again does not reach this handler twice.
        /// </summary>
        private void stageCommand_StageFinished(object sender, EventArgs e)
        {
            StageCommandBase stageCommandFinished = sender as StageCommandBase;
            if (stageCommandFinished != null)
            {
                //eject the event from the command, since the stage has done and another one to be run
                stageCommandFinished.StageFinishedEvent -= new EventHandler(stageCommand_StageFinished);
            }
            // During closing the stage is left not Done.
            if (DownloadModel != null && DownloadModel.DownloadStatus != ProcessStatusEnum.Closing)
            {
                DownloadModel.CurrentStage.Done = true;
            }

            //resume worker if done!!!!
            Resume();
        }

        // this event is accure only when the process is finished or canceled by user
        private void DownloadModel_IsDoneEvent(object sender, EventArgs e)
        {

            // Wired to both ClosingEvent and IsDoneEvent. With status Closing only the running
            // command is told to cancel, and the worker is not resumed here.
            if (DownloadModel != null && DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
            {
                //donwload was canceled
                currentStageCommand.StageCanceled();
                log.Info("User canceled process");
                return;
            }

            // process finished
            _worker.CancelAsync();
            // For a normal finish, CancelAsync makes the loop condition fail, End is called on the
            // model, and Resume releases the waiting DoWork so it can exit.
            DownloadModel.End();

            //resume worker if done!!!!
            Resume();
        }


        private void InitWorker()
        {
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            // Must be true, otherwise CancelAsync in DownloadModel_IsDoneEvent throws
            // InvalidOperationException.
            _worker.WorkerSupportsCancellation = true;           
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
        }

        private void InitActionsByStages()
        {
            // Only these four stages have actions; the Idle placeholder and any other stage value
            // have none.
            _stagesActions = new Dictionary<DownloadStageEnum, Action>();
            _stagesActions.Add(DownloadStageEnum.Firmware, this.PerfromFirmware);
            _stagesActions.Add(DownloadStageEnum.DeviceParameters, this.PerfromDeviceParameters);
            _stagesActions.Add(DownloadStageEnum.UserPrograms, this.PerfromUserPrograms);
            _stagesActions.Add(DownloadStageEnum.GmasUserFiles, this.PerfromGmasUserFiles);
        }
        //creating action per stage that will run according the download model
        private void PerfromFirmware()
        {
            //get the ViewModel from the collection
            if (PagesModels != null && PagesModels.ContainsKey(DownloadStageEnum.Firmware))
            {
                // Each run gets a fresh command bound to the shared DownloadModel, and the page
                // model stored for the stage becomes the Execute parameter. If PagesModels has no
                // entry for the stage, no command is created or run.
                currentStageCommand = new StagesCommands.FirmwareStageCommand() { DownloadModel = DownloadModel };
                ExecuteStageCommand(PagesModels[DownloadStageEnum.Firmware]);
            }
        }

        private void PerfromDeviceParameters()
        {
            //get the ViewModel from the collection
            if (PagesModels != null && PagesModels.ContainsKey(DownloadStageEnum.DeviceParameters))
            {
                currentStageCommand = new StagesCommands.ParameterHandlingStageCommand() { DownloadModel = DownloadModel };
                ExecuteStageCommand(PagesModels[DownloadStageEnum.DeviceParameters]);
            }
        }
        private void PerfromUserPrograms()
        {
            //get the ViewModel from the collection
            if (PagesModels != null && PagesModels.ContainsKey(DownloadStageEnum.UserPrograms))
            {
                currentStageCommand = new StagesCommands.UserProgramsStageCommand() { DownloadModel = DownloadModel };
                ExecuteStageCommand(PagesModels[DownloadStageEnum.UserPrograms]);
            }

        }

        private void PerfromGmasUserFiles()
        {
            //get the ViewModel from the collection
            if (PagesModels != null && PagesModels.ContainsKey(DownloadStageEnum.GmasUserFiles))
            {
                currentStageCommand = new StagesCommands.GmasUserFilesStageCommand() { DownloadModel = DownloadModel };
                ExecuteStageCommand(PagesModels[DownloadStageEnum.GmasUserFiles]);
            }
        }

        #endregion

        #region properties

        private BackgroundWorker _worker;

        /// <summary>
        /// The command of the stage now running; each Perfrom action replaces it, and the cancel
        /// path uses it.
        /// </summary>
        private StageCommandBase currentStageCommand;

        /// <summary>
        /// Keyed by stage; each value is the object that stage's command receives in Execute.
        /// </summary>
        public Dictionary<DownloadStageEnum, object> PagesModels { get; set; }

        /// <summary>
        /// Shared with every stage command and read from both threads for the status, the current
        /// stage and the stage flags.
        /// </summary>
        public DownloadPageModel DownloadModel { get; set; }

        //all the actions for all the stages.
        public Dictionary<DownloadStageEnum, Action> _stagesActions { get; set; }

        #endregion
    }
}
