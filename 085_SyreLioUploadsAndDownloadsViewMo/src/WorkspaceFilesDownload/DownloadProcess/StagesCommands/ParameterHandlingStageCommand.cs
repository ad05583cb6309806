using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    /// <summary>
    /// This class represent the parameters handling stage used in project downloading process.
    /// </summary>
    public class ParameterHandlingStageCommand : StageCommandBase
    {
        /// <summary>
        /// The targets list that had errors during download.
        /// </summary>
        private List<string> _errorTargetsList;

        /// <summary>
        /// Source view model that hold the params handling object.
        /// </summary>
        public DownloadHandlingParamsSourceVM SourceVM;

        /// <summary>
        /// Flag to define if downloading had partial success.
        /// </summary>
        private bool downloadPartialSuccess = false;

        /// <summary>
        /// Flag to define if downloading has finished successfully for all target.
        /// </summary>
        private bool downloadCompletedSuccessfully = true;

        /// <summary>
        /// Counter used to reduce the amount of messages transfered from Down Download Worker Thread to VM thread.
        /// </summary>
        private int driveProgressCounter = 0;

        /// <summary>
        /// Method invoked to execute the command.
        /// </summary>
        /// <param name="parameter">parameter to use in the execution.</param>
        public override void Execute(object parameter)
        {
            if (parameter != null)
            {
                SourceVM = parameter as DownloadHandlingParamsSourceVM;
                if (SourceVM != null)
                {
                    ///Connect devices that are not connected.
                    if (!this.ParametersHadlingConnectTargets(SourceVM.UpDownloadList))
                    {
                        // Ends the stage without unregistering events or calling
                        // DownloadModel.Begin(), because nothing was subscribed yet.
                        StageFinished();
                        return;
                    }

                    ///Begin download logging.
                    this.DownloadModel.Begin();

                    // A fresh list for each run, so warnings from a previous download are not
                    // counted against this run's targets.
                    _errorTargetsList = new List<string>();

                    //// Bind to events for communication between vm and ui.
                    SourceVM.DownloadErrorEvent += DownloadWorkerCheckError;
                    SourceVM.WorkerCompletedEvent += WorkerCompleted;
                    SourceVM.DriveDownloadInProgressEvent += DriveDownloadInProgress;
                    SourceVM.StartDownloadDeviceEvent += SourceVM_StartDownloadDeviceEvent;
                    
                    /// Init flag to sign if download completed successfully.
                    this.downloadPartialSuccess = false;
                    this.downloadCompletedSuccessfully = true;

                    // A false return is logged as a cancellation and ends the stage right away,
                    // without going through the success or failure summary.
                    if (!SourceVM.Download())
                    {
                        DownloadModel.SetErrorWithoutFailedStage(Resource.LogParamHandlingDownloadCancelled);
                        UnregisterEventAndFinishStage();
                        return;
                    }
                    
                    // Check to ensure GMAS does not have param workers.
                    CheckStageFinished();
                }
            }

            // Also reached when the parameter is null or is not a DownloadHandlingParamsSourceVM.
            // In that case the stage does no work.
            base.Execute(parameter);
            return;
        }

        /// <summary>
        /// This method connect the targets of the parameters files. Some target's file can use the same target.
        /// </summary>
        /// <param name="upDownloadList">A list of all the target's upload download parameters file(up to 2 file per target).</param>
        /// <returns>True is success otherwise false.</returns>
        private bool ParametersHadlingConnectTargets(ObservableCollection<UploadDownloadViewModel> upDownloadList)
        {
            if (upDownloadList != null)
            {
                // Picks only targets that are not connected and whose source file is not the
                // "None" notation. Two files can name the same target, so the same target can
                // appear twice here.
                IEnumerable<TargetModel> targetModelList = upDownloadList.Where(up => up.UpDownloadParamsModel != null && !up.UpDownloadParamsModel.Target.Connected && up.UpDownloadParamsModel.Source.Name != NotationConventions.None).Select(y => y.UpDownloadParamsModel.Target);
                
                /// Check if there are devices to connect.
                if (targetModelList != null && targetModelList.Count() > 0)
                {
                    if (!this.ConnectTargets(targetModelList, Resource.ParamsMessage))
                    {
                        return(false);
                    }
                }
            }

            return(true);
        }

        /// <summary>
        /// This method is the operation performed when drive download event in progress is fired.
        /// The message are sent every 4 progress to shorter the amount of update done between 2 thread.
        /// </summary>
        /// <param name="sender">The sender in the worker thread of download.</param>
        /// <param name="e">the event args.</param>
        private void DriveDownloadInProgress(object sender, EventArgs e)
        {
            this.driveProgressCounter++;
            // Forwards one increment for every 4 progress events. For example, 10 events give 2
            // increments and leave the counter at 2. The leftover carries over, because the
            // counter is never reset between runs.
            if (this.driveProgressCounter == 4)
            {
                this.DownloadModel.EndlessLoopIncrement();
                this.driveProgressCounter = 0;
            }
        }

        /// <summary>
        /// Fired when a device should start to be downloaded.
        /// </summary>
        /// <param name="sender">sender of event downloaded.</param>
        /// <param name="target">The target to download.</param>
        void SourceVM_StartDownloadDeviceEvent(object sender, TargetModel target)
        {
            if (target != null && !string.IsNullOrEmpty(target.Name))
            {
                DownloadModel.SetImportant(string.Format(Resource.LogParamHandlingDownloadStart, target.Name));
            }
        }
        
        /// <summary>
        /// This method print messages and errors generated in the worker download thread. After saving it to a list.
        /// </summary>
        /// <param name="sender">The worker thread.</param>
        /// <param name="e">Error reported in the Download process.</param>
        private void DownloadWorkerCheckError(object sender, UploadDownloadErrorEventArgs e)
        {
            if (e != null)
            {
                if (e.Error != null)
                {
                    /// The stage UI message
                    if (e.Error.IsError)
                    {
                        DownloadModel.SetErrorWithoutFailedStage(e.Error.ToString());
                    }
                    else
                    {
                        DownloadModel.SetText(e.Error.ToString());
                    }

                    /// Saving tha target that had error
                    this._errorTargetsList.Add(e.Error.Device);
                }
            }
        }

        /// <summary>
        /// This method Handle the each target upload or download worker UI. It's called when worker finished to operate.
        /// It Reports the global state of opration(success, failed, canceled).
        /// </summary>
        /// <param name="sender">The object worker</param>
        /// <param name="e">event args</param>
        private void WorkerCompleted(object sender, EventArgs e)
        {
            UploadDownloadWorker worker = sender as UploadDownloadWorker;
            if (worker != null)
            {
                // Each completed worker adds a step to the progress indicator on top of the
                // throttled increments from DriveDownloadInProgress.
                DownloadModel.EndlessLoopIncrement();
                UploadDownloadViewModel up = worker.UploadHandlingParamsVM;
                TargetModel upDownloadParamsTarget = up.UpDownloadParamsModel.Target;

                switch (up.UpDownloadModel.Status)
                {
                    // Canceled or failed
                    case UpDownloadStaus.Canceled:
                        /// Show message in the UI 
                        DownloadModel.SetText(string.Format("[{0}] {1}", upDownloadParamsTarget.Name, Resource.Canceled));
                        break;

                    /// Show message in the UI 
                    case UpDownloadStaus.Failure:
                        up.UploadFailedMessage = Resource.DownloadFailedMessage;
                        
                        // The overall flag is cleared, so the stage summary can at best report
                        // partial success.
                        this.downloadCompletedSuccessfully = false;
                        up.IsProgressVisible = false;
                        DownloadModel.SetError(string.Format("[{0}] {1}", upDownloadParamsTarget.Name, Resource.Failed));
                        break;

                    /// Progress succeed...
                    case UpDownloadStaus.Success:
                        downloadPartialSuccess = true;
                        // Counts every error or warning logged for this target name during the
                        // run. For example, 3 entries give "3" in the completion message.
                        int failedCount = _errorTargetsList.Where(x => x == upDownloadParamsTarget.Name).Count();
                        string textMessage;
                        
                        /// Log success message.
                        if (failedCount == 0)
                        {
                            textMessage = Resource.CompletedSuccessfully;
                        }
                        else if (upDownloadParamsTarget.IsMaestro())
                        {
                            textMessage = string.Format(Resource.CompletedWithWarnings, failedCount);
                        }
                        else
                        {
                            textMessage = string.Format(Resource.CompletedXParametersFailed, failedCount);
                        }

                        DownloadModel.SetDone(string.Format("[{0}] {1}", upDownloadParamsTarget.Name, textMessage));
                        break;
                }

                CheckStageFinished();
            }
        }

        /// <summary>
        /// This method check if the stage is finished.
        /// </summary>
        private void CheckStageFinished()
        {
            /// If the workers are finished
            if (SourceVM != null && SourceVM.WorkersList.Count == 0 && SourceVM.DownloadGmasProgressAmount == 0)
            {
                /// Check if target have params to download.
                if (SourceVM.HadParametersDownloaded)
                {
                    // A single Failed worker clears downloadCompletedSuccessfully for good. A
                    // single Succeed worker sets downloadPartialSuccess. Failed plus Succeed gives
                    // the partial message, and Failed alone gives the failure message.
                    if (downloadCompletedSuccessfully)
                    {
                        this.DownloadModel.CurrentStage.Error = false;
                        DownloadModel.SetDone(Resource.LogParamHandlingDownloadCompletedSuccessfully);
                    }
                    else
                    {
                        this.DownloadModel.CurrentStage.Error = true;
                        
                        if (downloadPartialSuccess)
                        {
                            DownloadModel.SetDone(Resource.LogParamHandlingDownloadingCompletedPartial);
                        }
                        else
                        {
                            DownloadModel.SetDone(Resource.LogParamHandlingDownloadFailed);
                        }
                    }
                }
                else
                {
                    // Reached when there were no parameters to download. The Error flag of the
                    // current stage is left unchanged.
                    DownloadModel.SetImportant(Resource.StageDoneNoTargetsMessageLog);
                }

                UnregisterEventAndFinishStage();
            }
        }

        /// <summary>
        /// This method unregister the events and finish the stage.
        /// </summary>
        private void UnregisterEventAndFinishStage()
        {
            /// Unregister events 
            SourceVM.DownloadErrorEvent -= DownloadWorkerCheckError;
            SourceVM.WorkerCompletedEvent -= WorkerCompleted;
            SourceVM.DriveDownloadInProgressEvent -= DriveDownloadInProgress;
            SourceVM.StartDownloadDeviceEvent -= SourceVM_StartDownloadDeviceEvent;

            StageFinished();
        }

        /// <summary>
        /// This method is fired when stage is canceled.
        /// </summary>
        public override void StageCanceled()
        {
            foreach (UploadDownloadViewModel item in SourceVM.UpDownloadList)
            {
                // Only raises a cancel flag on each item. The stage ends later, when the workers
                // report completion through WorkerCompleted and CheckStageFinished.
                item.IsCancelProgress = true;
            }

            base.StageCanceled();
        }
    }
}
