using System;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Does the work of one upload or download model. AttachModel hands the worker to the model,
    /// whose Start runs DoWork on a background thread.
    /// </summary>
    public abstract class Worker
    {
        protected abstract void DoWork(IUploadDownloadModel model);

        internal void AttachModel(UploadDownloadModel model)
        {
            if (model != null)
                model.Worker = this;
        }

        /// <summary>
        /// Runs DoWork; an exception that escapes it fails the model with the exception's text.
        /// </summary>
        internal void Run(UploadDownloadModel model)
        {
            try
            {
                DoWork(model);
            }
            catch (Exception e)
            {
                model.ChangeDescriptionWithoutEvent(e.Message);
                model.OperationStatus = OPERATION_STATUS.FAILED;
            }
        }
    }
}
