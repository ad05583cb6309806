using System;
using System.ComponentModel;
using SyreLio.Communication.Base;
using SyreLio.Target.Model;
using SyreLio.Controller.Command;
using SyreLio.Controller.Action;
using SyreLio.Communication.Drive;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using SyreLio.ErrorProcessing;

namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    /// <summary>
    /// This class executes the download and cancel processes.
    /// </summary>
    public class UploadDownloadWorker
    {

        #region Events
        /// <summary>
        /// Occurs when the download process has completed.
        /// </summary>
        public event EventHandler UploadWorkerCompleted;

        /// <summary>
        /// Occurs when an error is reported during the process.
        /// </summary>
        public event EventHandler<UploadDownloadErrorEventArgs> WorkerCheckErrorEvent;
        #endregion

        #region Fields
        /// <summary>
        /// This attribute represents the component that executes the download process in the background.
        /// This process allows to download a file to a drive without causing the GUI to freeze.
        /// </summary>
        private BackgroundWorker bgw;

        /// <summary>
        /// The row that this worker downloads to. It must be set before startWorker runs, because
        /// DoWork and the completion handlers read it.
        /// </summary>
        private UploadDownloadViewModel _uploadHandlingParamsVM;
        #endregion

        public UploadDownloadViewModel UploadHandlingParamsVM
        {
            get { return _uploadHandlingParamsVM; }
            set { _uploadHandlingParamsVM = value; }
        }
        /// <summary>
        /// Creates a new BackgroundWorker for each run. Each run subscribes the overridable
        /// handlers and then starts asynchronously, and the completion handler disposes the worker.
        /// Cancellation is not enabled on the BackgroundWorker itself.
        /// </summary>
        public void startWorker()
        {
            bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(_worker_DoWork);
            bgw.ProgressChanged += new ProgressChangedEventHandler(_worker_ProgressEvent);
            bgw.WorkerReportsProgress = true;
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            bgw.RunWorkerAsync();

        }
        /// <summary>
        /// Runs on a thread-pool thread, so overrides must not touch UI controls directly.
        /// </summary>
        public virtual void _worker_DoWork(object sender, DoWorkEventArgs e)
        {

        }


        public virtual void _worker_ProgressEvent(object sender, ProgressChangedEventArgs e)
        {

        }


        /// <summary>
        /// The worker is disposed before UploadWorkerCompleted is raised. Overrides should finish
        /// updating their state before calling base, so that listeners see the final status.
        /// </summary>
        public virtual void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            bgw.Dispose();

            if (UploadWorkerCompleted != null)
                UploadWorkerCompleted(this, EventArgs.Empty);
        }
        protected void OnWorkerCheckErrorEvent(ErrorItem error)
        {
            if (WorkerCheckErrorEvent != null)
                WorkerCheckErrorEvent(this, new UploadDownloadErrorEventArgs(error));
        }

    }
}
