/*
 * Downloads the configuration file while a waiting dialog is shown. Execute starts the base class
 * worker, which reports a single Start state and waits on the shared lock. The progress handler
 * runs on the thread that started the worker. It clears the messages, runs
 * DownloadConfigFileCommand and may synchronize the configuration. It then sets the worker's
 * cancellation flag and pulses the lock so the worker can finish.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using SyreLio.EtherCAT;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.MenuCommands
{
    public class DownloadConfigFileMenuCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DownloadConfigFileMenuCommand));
        #region Command Mambers

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on DownloadConfigFileMenuCommand"));
            // This also stores the parameter as the current model, so the handlers work on the
            // last model passed here or to Execute. The command is enabled only while the master
            // is offline.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
            {
                Log.Error("DownloadConfigFileMenuCommand EtherCATToolModel == null");
                return false;
            }
            return (EtherCATToolModel.OnlineMaster == false);
        }

        public void Execute(object parameter)
        {
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
            {
                Log.Info(string.Format("End Execute on DownloadConfigFileMenuCommand EtherCATToolModel == null"));
                return;
            }
            // The download itself runs in WorkerProgressChanged, not in this method.
            StartProgressBackground();
            WaitingDialog.Start(Properties.Resources.ScanAndCreateConfigLoadingDialog);
        }

        #endregion

        protected override void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks after reporting until the Start handler has finished; it marks the worker
            // cancelled before pulsing, so a pulse sent before this wait is not lost.
            worker.ReportProgress(50, StartEditEtherCATConfigState.Start);
            lock (WorkerLock)
            {
                while (!worker.CancellationPending)
                {
                    Monitor.Wait(WorkerLock);
                }
            }
        }

        protected override void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A report without a state is ignored; any other value must be a
            // StartEditEtherCATConfigState, or the cast throws.
            if (e.UserState == null)
            {
                return;
            }
            StartEditEtherCATConfigState state = (StartEditEtherCATConfigState) e.UserState;
            ICommand downloadConfigFileCommand;
            switch (state)
            {
                case StartEditEtherCATConfigState.Start:
                    EtherCATToolModel.ClearMessageList();
                    downloadConfigFileCommand = CommandRepository.Instance.GetCommand(typeof(DownloadConfigFileCommand));
                    downloadConfigFileCommand.Execute(EtherCATToolModel);
                    // Synchronization runs only when the model's
                    // ResultQuestionDownloadConfiguration flag is set after the download command.
                    if (EtherCATToolModel.ResultQuestionDownloadConfiguration)
                    {
                        SynchronizationConfig();
                    }
                    System.Windows.Forms.Application.DoEvents();
                    // CancelAsync sets the CancellationPending flag that the WorkerDoWork loop
                    // tests, and the pulse wakes that loop. Both happen under the lock, so the
                    // worker cannot check the flag and then miss the pulse.
                    lock (WorkerLock)
                    {
                        worker.CancelAsync();
                        Monitor.Pulse(WorkerLock);
                    }
                    break;
            }
        }
    }
}
