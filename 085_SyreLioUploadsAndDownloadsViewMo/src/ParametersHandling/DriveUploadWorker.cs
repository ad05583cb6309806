/*
 * Runs a parameter upload from a single-axis target on a BackgroundWorker and reports the outcome
 * through the shared view-model and its model. _worker_DoWork checks the target and sends "SV". It
 * then prepares a temp file under a folder named after the target, starts the upload and polls
 * isFinish every 10 ms. DriveEvent, raised by the upload object, updates progress and sets status
 * and isFinish, which ends that loop. Each branch of DoWork that leaves the loop, and each
 * terminal case in DriveEvent, must set isFinish, or DoWork keeps looping.
 * _worker_RunWorkerCompleted marks failure when the worker threw, then calls the base handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using SyreLio.Core.Base.Elements;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Target.Model.TargetDevices;
using System.ComponentModel;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    public class DriveUploadWorker : UploadDownloadWorker
    {
        private readonly ILog log = LogManager.GetLogger(typeof(DriveUploadWorker));
        private UpDownloadHandlingParamsModel model;
        private SingleAxisTargetModel target;
        private string _pathToUploadedFile;
        /// <summary>
        /// If this is still null when DoWork runs, a default UploadTxtSettings is created and kept
        /// for later runs.
        /// </summary>
        public UploadTxtSettings setting;
        /// <summary>
        /// Written by DriveEvent and read by the polling loop in DoWork; it is the only signal that
        /// ends DoWork once the upload has started.
        /// </summary>
        private bool isFinish;


        /// <summary>
        /// Progress reaches the UI through DriveEvent writing model.Progress directly, so this
        /// handler does nothing.
        /// </summary>
        public override void _worker_ProgressEvent(object sender, ProgressChangedEventArgs e)
        {
        }

        public override void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // target and model are stored in fields because DriveEvent reads them later.
            target = UploadHandlingParamsVM.UpDownloadParamsModel.Target as SingleAxisTargetModel;
            model = UploadHandlingParamsVM.UpDownloadModel;
            // Resets End and Progress before any early return, so values from a previous run are
            // not shown.
            model.End = false;
            model.Progress = 0;
            UploadHandlingParamsVM.IsProgressVisible = true;
            // These early returns set Failure without adding any text to ExpandFailedMessage.
            if (target == null || target.Communication == null)
            {
                model.Status = UpDownloadStaus.Failure;
                return;
            }
            if (!target.Connected)
            {
                model.Status = UpDownloadStaus.Failure;
                return;
            }
            string err, deviceRes;
            // On an error reply or a failed send, the error text is appended to the failure
            // message and the upload is not started.
            if (!target.SendCommandCheckErr("SV", out deviceRes, out err, 4000))
            {
                UploadHandlingParamsVM.ExpandFailedMessage += err + "\n";
                model.Status = UpDownloadStaus.Failure;
                return;
            }
            // For example, a target named Axis1 uploads to <temp>\Axis1\MMCParameters.xml.
            string tempDir = Path.Combine(Path.GetTempPath(), UploadHandlingParamsVM.UpDownloadParamsModel.Target.Name);
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }
            _pathToUploadedFile = Path.Combine(tempDir, "MMCParameters.xml");
            // Deletes any earlier upload so a stale file cannot be taken as the new result.
            if (File.Exists(_pathToUploadedFile))
            {
                File.Delete(_pathToUploadedFile);
            }
            if (setting == null)
            {
                setting = new UploadTxtSettings();
            }
            // A non-empty err means the upload object could not be prepared; no handlers are
            // attached yet.
            var parameters = target.UploadTxtParameters(_pathToUploadedFile, setting, out err);
            if (!string.IsNullOrEmpty(err))
            {
                UploadHandlingParamsVM.ExpandFailedMessage += err + "\n";
                model.Status = UpDownloadStaus.Failure;
                return;
            }
            // One handler serves all four events and decides by OperationStatus, not by which
            // event fired.
            parameters.OnFailed += new EventHandler<EventArgs>(DriveEvent);
            parameters.OnFinish += new EventHandler<EventArgs>(DriveEvent);
            parameters.OnProgress += new EventHandler<EventArgs>(DriveEvent);
            parameters.OnStart += new EventHandler<EventArgs>(DriveEvent);
            // Set before Start, so a handler that sets it to true while Start runs is not
            // overwritten.
            isFinish = false;
            IDriveErrorObject err2;
            // If Start fails, isFinish is set so the loop below exits at once.
            if (!parameters.Start(out err2))
            {
                isFinish = true;
                UploadHandlingParamsVM.ExpandFailedMessage += err2.LibraryErrorDescription + "\n";
                model.Status = UpDownloadStaus.Failure;
            }
            while (!isFinish)
            {
                Thread.Sleep(10);
            }

        }

        /// <summary>
        /// The local `model` (the upload object, taken from sender) shadows the field, hence
        /// `this.model` for the view-side model.
        /// </summary>
        private void DriveEvent(object sender, EventArgs e)
        {
            var model = sender as IUploadDownloadModel;
            this.model.Progress = model.Percent;
            // A negative Percent switches the progress bar to indeterminate.
            this.model.IsProgressIndeterminate = model.Percent < 0;
            List<ParameterError> failedParameters;
            switch (model.OperationStatus)
            {
                // SUCCESS counts as success only when Percent is 100 and no parameter failed;
                // otherwise the code continues to the failure report. For example, Percent 100
                // with two failed parameters appends Description plus two formatted lines and sets
                // Failure.
                case OPERATION_STATUS.SUCCESS:
                    // Removing with new delegate instances works because delegates compare equal
                    // by target and method.
                    model.OnFailed -= new EventHandler<EventArgs>(DriveEvent);
                    model.OnFinish -= new EventHandler<EventArgs>(DriveEvent);
                    model.OnProgress -= new EventHandler<EventArgs>(DriveEvent);
                    model.OnStart -= new EventHandler<EventArgs>(DriveEvent);
                    failedParameters =new List<ParameterError>();
                    var parameterModel = model as ParametersUploadDownloadModel;
                    if (parameterModel != null && parameterModel.FailedParameters != null)
                    {
                        failedParameters = parameterModel.FailedParameters;
                    }
                    if (model.Percent == 100)
                    {

                        if (failedParameters==null||failedParameters.Count==0)
                        {
                            // Marks both parameter containers fully loaded and publishes the
                            // uploaded file path to the view-model.
                            target.ParamsContainer.AllLoaded = true;
                            target.UpToDateParamsContainer.AllLoaded = true;
                            UploadHandlingParamsVM.FilePath = _pathToUploadedFile;
                            this.model.Status = UpDownloadStaus.Success;
                            isFinish = true;
                            break;
                        }
                    }
                    UploadHandlingParamsVM.ExpandFailedMessage += model.Description + "\n";
                    foreach (var failedParamter in failedParameters)
                    {
                        string failedMessage = string.Format(Properties.Resource.UploadingParameterFailed, failedParamter.ParameterName, failedParamter.ErrorCode, failedParamter.Error);
                        UploadHandlingParamsVM.ExpandFailedMessage += failedMessage + "\n";    
                    }
                    this.model.Status = UpDownloadStaus.Failure;
                    isFinish = true;
                    break;
                // FAILURE ends the wait but leaves the handlers attached.
                case OPERATION_STATUS.FAILURE:
                    UploadHandlingParamsVM.ExpandFailedMessage += model.Description + "\n";
                    this.model.Status = UpDownloadStaus.Failure;
                    isFinish = true;
                    break;
                case OPERATION_STATUS.CANCEL:
                    // A CANCEL status is acted on only when the view-model asked for cancellation;
                    // otherwise it is ignored and the wait continues.
                    if (UploadHandlingParamsVM.IsCancelProgress == true)
                    {
                        model.Cancel();
                        model.OnFailed -= new EventHandler<EventArgs>(DriveEvent);
                        model.OnFinish -= new EventHandler<EventArgs>(DriveEvent);
                        model.OnProgress -= new EventHandler<EventArgs>(DriveEvent);
                        model.OnStart -= new EventHandler<EventArgs>(DriveEvent);
                        this.model.Status = UpDownloadStaus.Canceled;
                        isFinish = true;
                        this.model.IsProgressIndeterminate = false;
                    }
                    break;
                // Any other status only updates the progress values set above.
                default:

                    break;
            }
        }

        public override void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in the worker fails the upload.
            if (e.Error != null)
            {
                UploadHandlingParamsVM.UpDownloadModel.Status = UpDownloadStaus.Failure;
            }
            base._worker_RunWorkerCompleted(sender, e);
        }
    }
}
