namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    using System;
    using System.ComponentModel;
    using System.IO;

    using SyreLio.Communication.Base;
    using SyreLio.Communication.GMAS;
    using SyreLio.ErrorProcessing;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.ErrorHandling;
    using SyreLio.UploadsAndDownloads.ViewModel.Properties;

    using GalaSoft.MvvmLight.Messaging;

    using Emt = DraleLix.GMAS.MMCLibDotNET;

    using SyreLio.UploadsAndDownloads.Model;
    using SyreLio.UploadsAndDownloads.Model.ParametersHandling;

    /// <summary>
    /// Uploading parameters from GMAS Target.
    /// </summary>
    public class GMASUploadWorker : UploadDownloadWorker
    {
        #region Public Methods

        /// <summary>
        /// Status model shared with the callbacks, which run after UploadParameter has started.
        /// </summary>
        public UpDownloadHandlingParamsModel model;

        /// <summary>
        /// The _worker_ do work.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        public override void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.model = UploadHandlingParamsVM.UpDownloadModel;
            TargetModel target = UploadHandlingParamsVM.UpDownloadParamsModel.Target;

            var gmasCommunication = target.Communication as IGMASCommunication;

            if (gmasCommunication == null)
            {
                return;
            }

            // The controller fills in the error object when the save fails.
            GMAS_ERROR result = new GMAS_ERROR();

            // The controller must save its parameters before they are fetched. If saving fails, no
            // file is requested.
            if (gmasCommunication.SaveParameters(ref result) != COMMAND_RESULT.COMMAND_OK)
            {
                DeviceErrorMessage deviceErrorMessage;

                // The device error text is used when one can be built from the error ID. Otherwise
                // a generic save error is appended.
                if (result != null && DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(result.errorID, target.Version, out deviceErrorMessage))
                {
                    UploadHandlingParamsVM.ExpandFailedMessage += deviceErrorMessage.Details;
                }
                else
                {
                   UploadHandlingParamsVM.ExpandFailedMessage += Resource.SaveParametersError;
                }

                model.Status = UpDownloadStaus.Failure;
                return;
            }

            // Files go into a per-target folder under the temp path, so uploads from targets with
            // different names do not overwrite each other.
            var tempPath = Path.Combine(Path.GetTempPath(), target.Name);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            var file = Path.Combine(tempPath, "MMCParameters.xml");

            // Any earlier file is deleted so that a failed upload cannot leave a stale file
            // looking like a fresh result.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            try
            {
                Emt.GMASStartOperationCallback startUp = new Emt.GMASStartOperationCallback(this.GMASUploadOnStart);
                Emt.GMASProgressOperationCallback progressUp = new Emt.GMASProgressOperationCallback(this.GMASUploadOnProgress);
                Emt.GMASFinishOperationCallback finisUp = new Emt.GMASFinishOperationCallback(this.GMASUploadOnFinish);
                bool sucsses;
                try
                {
                    sucsses = gmasCommunication.UploadParameter(file, startUp, progressUp, finisUp);
                }
                catch (Emt.MMCException exc)
                {
                    sucsses = false;
                    var message = new DeviceErrorMessage();
                    DeviceErrorProcessor.Instance.CreateMaestroError(exc, target.Version, out message);
                    this.UploadHandlingParamsVM.ExpandFailedMessage += message.Details + "\n";
                }
                if (!sucsses)
                {
                    this.model.Status = UpDownloadStaus.Failure;
                    return;
                }

                // FilePath is set as soon as the call reports success, which is not necessarily
                // when the finish callback has run.
                UploadHandlingParamsVM.FilePath = file;
            }
            catch
            {
                this.model.Status = UpDownloadStaus.Failure;
            }
        }

        /// <summary>
        /// This function will be called when parameters upload process start
        /// </summary>
        /// <param name="handle"> Handle </param>
        /// <param name="type">Loading Type</param>
        private void GMASUploadOnStart(int handle, Emt.LoadType type)
        {
            string desc = type.ToString();
            this.model.Description = desc;
            this.model.End = false;
        }

        /// <summary>
        /// This function will be called while the Loading process  is in progress
        /// </summary>
        /// <param name="comHandle"> Communication Handle </param>
        /// <param name="type">Loading Type</param>
        /// <param name="dataSize">The length of data that the drive is sending</param>
        /// <param name="stage">The stage of loading process that developer can follow the complete process steps</param>
        private void GMASUploadOnProgress(int comHandle, Emt.LoadType type, uint dataSize, Emt.Stage stage)
        {
        }
        /// <summary>
        /// This function will be called when sending all the data had finished.
        /// </summary>
        /// <param name="comHandle"> Communication Handle </param>
        /// <param name="type">Loading Type</param>
        /// <param name="error">Error Object</param>
        private void GMASUploadOnFinish(int comHandle, Emt.LoadType type, Emt.Error error)
        {
            string desc = type.ToString();
            this.model.Description = desc;
            this.model.End = true;

            //If error happened, so the Status - if UploadFailed.
            if (error != Emt.Error.NoError)
            {
                this.model.Status = UpDownloadStaus.Failure;
            }
            if (this.model.Status == UpDownloadStaus.Failure)
            {
                return;
            }

            // Cancellation is only looked at when the transfer ends. The transfer itself is not
            // stopped.
            if (this.UploadHandlingParamsVM.IsCancelProgress)
            {
                this.model.Status = UpDownloadStaus.Canceled;
            }
            else
            {
                this.model.Status = UpDownloadStaus.Success;
            }
            // Completion is raised from the callback, because _worker_DoWork returns without
            // waiting for the transfer.
            this._worker_RunWorkerCompleted(EventArgs.Empty , null);
        }

        #endregion
    }
}
