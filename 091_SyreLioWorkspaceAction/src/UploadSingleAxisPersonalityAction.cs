/*
 * Uploads a personality to a single-axis drive and blocks until it ends. It checks the target and
 * its communication, asks the communication layer for an upload model for model.Path, subscribes
 * to its events and starts it, then waits on a ManualResetEvent. OnFinish or OnFailed sets that
 * event. The handlers write success, error text and percent into the model field, so that field
 * must be set before Start and is cleared only after the wait. Outcomes are reported through
 * model.IsSucceeded and model.Error, not by throwing.
 */
using System.Threading;
using Common.Logging;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Workspace.Action.Properties;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Controls.Model;

namespace SyreLio.Workspace.Action
{
    internal class UploadSingleAxisPersonalityAction : IActionBaseExt<UploadSingleAxisPersonalityModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UploadSingleAxisPersonalityAction));
        /// <summary>
        /// Shared with the event handlers, which write results into it; set at the start of each
        /// Execute call and set to null at its end.
        /// </summary>
        private UploadSingleAxisPersonalityModel model;
        /// <summary>
        /// Released by OnFinish or OnFailed so that the waiting Execute can go on.
        /// </summary>
        private ManualResetEvent sync;

        public void Execute(UploadSingleAxisPersonalityModel model)
        {
            this.model = model;
            if (model.Target == null)
            {
                log.Error("model.Target is null");
                model.IsSucceeded = false;
                model.Error = Resources.UploadSingleAxisPersonalityModel_FailedToConnectError;
                return;
            }

            var communication = model.Target.Communication as ISingleAxisCommunication;
            if (communication == null)
            {
                log.Error("model.Target.Communication is not ISingleAxisCommunication");
                model.IsSucceeded = false;
                model.Error = Resources.UploadSingleAxisPersonalityModel_FailedToConnectError;
                return;
            }

            IDriveErrorObject error;
            // A null upload model or a non-null error both count as failure; the error's
            // description becomes model.Error.
            IUploadDownloadModel _iUploadDownloadModelForFiles = communication.UploadPersonality(model.Path, out error);
            if (_iUploadDownloadModelForFiles == null || error != null)
            {
                log.Error("Drive.net Lib failed to create IUploadDownloadModel when calling to UploadPersonality");
                model.IsSucceeded = false;
                model.Error = (error as DriveErrorObject).GetRelevantDescription();
                return;
            }

            _iUploadDownloadModelForFiles.OnFinish += OnFinish;
            _iUploadDownloadModelForFiles.OnProgress += OnProgress;
            _iUploadDownloadModelForFiles.OnFailed += OnFailed;
            _iUploadDownloadModelForFiles.OnStart += OnStart;

            // Created before Start so that sync already exists when any handler calls Set.
            sync = new ManualResetEvent(false);
            _iUploadDownloadModelForFiles.Start(out error);
            // On a start error the handlers are removed before returning, so the upload model no
            // longer calls into this action.
            if (error != null)
            {
                _iUploadDownloadModelForFiles.OnFinish -= OnFinish;
                _iUploadDownloadModelForFiles.OnProgress -= OnProgress;
                _iUploadDownloadModelForFiles.OnFailed -= OnFailed;
                _iUploadDownloadModelForFiles.OnStart -= OnStart;

                log.Error("Drive.net Lib failed to start upload Personality");
                model.IsSucceeded = false;
                model.Error = (error as DriveErrorObject).GetRelevantDescription();
                return;
            }

            // Waits with no timeout; when it returns, OnFinish or OnFailed has already filled
            // IsSucceeded and Error.
            sync.WaitOne();
            // On failure OnFailed has already copied Description into model.Error; here it is only
            // logged as well.
            if (_iUploadDownloadModelForFiles.OperationStatus == OPERATION_STATUS.Failed)
            {
                log.Error(_iUploadDownloadModelForFiles.Description);
            }

            _iUploadDownloadModelForFiles.OnFinish -= OnFinish;
            _iUploadDownloadModelForFiles.OnProgress -= OnProgress;
            _iUploadDownloadModelForFiles.OnFailed -= OnFailed;
            _iUploadDownloadModelForFiles.OnStart -= OnStart;

            // Cleared only after unsubscribing, so no handler can run against a null model.
            this.model = null;

        }

        private void OnStart(object sender, System.EventArgs args)
        {
            log.Info("Upload Personality start (Drive.Net lib event)");
        }

        private void OnFinish(object sender, System.EventArgs args)
        {
            log.Info("Upload Personality Finished (Drive.Net lib event)");
            model.IsSucceeded = true;
            model.Error = null;
            sync.Set();
        }

        private void OnFailed(object sender, System.EventArgs args)
        {
            log.Info("Upload Personality Failed (Drive.Net lib event)");
            model.IsSucceeded = false;
            // The error text comes from the sender's Description, not from the event args.
            model.Error = (sender as IUploadDownloadModel).Description;
            sync.Set();
        }

        private void OnProgress(object sender, System.EventArgs args)
        {
            // Copied from the upload model on every progress event.
            model.Percent = (sender as IUploadDownloadModel).Percent;
        }

        /// <summary>
        /// This overload does nothing; an upload only runs through Execute(model).
        /// </summary>
        public void Execute()
        {
            // Not supported Action
        }
    }
}
