using System;
using System.ComponentModel;
using SyreLio.Core.Base.Threading;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    /// <summary>
    /// Base for commands that apply ECAM tables on a BackgroundWorker. Execute takes a bool that
    /// becomes isApplyAll and starts a new worker. The worker re-checks CanExecute, sets the
    /// loading text and flag, and calls the subclass's StartDownload. When the worker finishes, the
    /// completion handler clears LoadingFlag through DispatchService.
    /// </summary>
    public abstract class DownloadCommand : System.Windows.Input.ICommand
    {
        protected BackgroundWorker worker;
        protected ECAMTableEditorViewModel _toolModel;
        protected bool isApplyAll;

        /// <summary>
        /// Runs when the worker finishes, including when DoWork returned early, so the loading flag
        /// is cleared in every case.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DispatchService.Invoke(() =>
            {
                _toolModel.LoadingFlag = false;

            });
        }

        protected abstract void StartDownload();

        public abstract bool CanExecute(object parameter);
        /// <summary>
        /// The view model is stored as given; Execute returns early when it is null.
        /// </summary>
        public DownloadCommand(ECAMTableEditorViewModel toolModel)
        {
            _toolModel = toolModel;
        }

        public void Execute(object parameter)
        {
            if (_toolModel == null || !(parameter is bool))
                return;
            isApplyAll = (bool)parameter;

            // A new worker is created on each Execute, and the field refers to the latest one.
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // CanExecute is checked again on the worker with isApplyAll as its argument. If it
            // refuses, the loading flag is never set, and the completion handler still clears it.
            if (!CanExecute(isApplyAll))
            {
                return;
            }
            _toolModel.LoadingText = Properties.Resources.ApplyingLoadingText;
            _toolModel.LoadingFlag = true;

            StartDownload();

        }

        public event EventHandler CanExecuteChanged;

    }
}
