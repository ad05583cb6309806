/*
 * Reads CoE mailbox object values for the selected slave while a wait dialog is shown, using a
 * BackgroundWorker only to hand the work to the UI thread. Execute checks the model, starts the
 * worker and opens the dialog. The worker reports progress once and then blocks on the shared lock
 * until it is released. The progress handler runs on the thread that started the worker; it
 * refreshes the values and releases the worker, and the completion handler then closes the dialog.
 * A cancel from the dialog also releases the worker, so both paths end in the completion handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.Mailbox
{
    public class UpdateMailboxCoECommand : UpdateMailbox, ICommand
    {
        private static readonly ILog Logm = LogManager.GetLogger(typeof(UpdateMailboxCoECommand));
        /// <summary>
        /// Created on the first start and reused for later runs, so its handlers are attached only
        /// once.
        /// </summary>
        protected BackgroundWorker Worker;
        /// <summary>
        /// Set under the lock to let WorkerDoWork leave its wait, and reset before each run.
        /// </summary>
        private bool _workerReleased;

        #region ICommand member iomplementation

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The can execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _coEModel = parameter as MailboxCoEModel;
            if (_coEModel == null)
            {
                return;
            }
            EtherCATToolModel = _coEModel.EtherCATToolModel;
            if (EtherCATToolModel.OnlineMaster == false)
            {
                Logm.Debug("UpdateMailboxCoECommand OnlineMaster=false");
                return;
            }
            // The slave id is the negated auto-increment address; for example, -3 becomes 3.
            _slaveId = (-EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);
            // Returns false while an earlier run is still busy, and then no dialog is opened.
            if (StartProgressBackground() == false)
            {
                return;
            }
            MailboxWaitedDialogEventArgs eventArgs = new MailboxWaitedDialogEventArgs(
                                                                    ParamMailboxWaitedDialog.Start, 0, 100);
            _coEModel.EtherCATToolModel.InvokeMailboxWaitedDialogEvent(eventArgs);
            // The cancel handler or RunWorkerCompleted removes this subscription again.
            _coEModel.EtherCATToolModel.CancelMailboxWaitedDialogEvent += EtherCATToolModel_CancelMailboxWaitedDialogEvent;
           _coEModel.UpdateODCoECommandEnabled = false;
        }

        void EtherCATToolModel_CancelMailboxWaitedDialogEvent(object sender, System.EventArgs e)
        {
            TraceOperation(Properties.Resources.Cancel_Mailbox_CoE_Object_From_SDO);
            StopProgressBackground();
            _coEModel.EtherCATToolModel.CancelMailboxWaitedDialogEvent -= EtherCATToolModel_CancelMailboxWaitedDialogEvent;
        }
        #endregion
        protected void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Values are read before the worker is released, so the dialog closes only after the
            // update.
            UpdateODValue();
            StopProgressBackground();
        }

       protected bool StartProgressBackground()
        {
            Logm.Debug("Start StartProgressBackground");
            if (Worker != null && Worker.IsBusy)
            {
                Logm.Debug("StartProgressBackground worker != null && worker.IsBusy -- > return");
                return false;
            }
            if (Worker == null)
            {
                Worker = new BackgroundWorker
                             {
                                 WorkerSupportsCancellation = true,
                                 WorkerReportsProgress = true
                             };
                Worker.DoWork += WorkerDoWork;
                Worker.ProgressChanged += WorkerProgressChanged;
                Worker.RunWorkerCompleted += RunWorkerCompleted;
            }
            lock (_workerLock)
            {
                // Reset before the run starts, so a release left over from the previous run cannot
                // let the new worker skip its wait.
                _workerReleased = false;
            }
            Worker.RunWorkerAsync();
            UpdateAll = true;
            Logm.Debug("End StartProgressBackground"); 
            return true;
        }

        protected virtual void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // The progress report is raised on the thread that started the worker, where
            // WorkerProgressChanged does the actual update; this thread only waits.
            Worker.ReportProgress(50, StartEditEtherCATConfigState.AfterConfig);
            lock (_workerLock)
            {
                // The loop rechecks the flag, so a pulse sent before Wait is not lost and a
                // spurious wakeup does not end the wait.
                while (!_workerReleased)
                {
                    Monitor.Wait(_workerLock);
                }
            }
        }

        protected void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MailboxWaitedDialogEventArgs eventArgs = new MailboxWaitedDialogEventArgs(
                                                                    ParamMailboxWaitedDialog.Close, 0, 100);
            _coEModel.EtherCATToolModel.InvokeMailboxWaitedDialogEvent(eventArgs);
            _coEModel.EtherCATToolModel.CancelMailboxWaitedDialogEvent -= EtherCATToolModel_CancelMailboxWaitedDialogEvent;
         }

        protected void StopProgressBackground()
        {
            Logm.Debug("Start StopProgressBackground");
             
            if (Worker == null)
            {
                return;
            }
            // CancelAsync only sets CancellationPending, which WorkerDoWork does not test; the
            // pulse below is what ends its wait.
            if (Worker.IsBusy)
            {
                {
                    Worker.CancelAsync();
                }
                Application.DoEvents();
                UpdateAll = false;
            }
            Application.DoEvents();
            lock (_workerLock)
            {
                _workerReleased = true;
                Monitor.Pulse(_workerLock);
            }
        }
    }
}
