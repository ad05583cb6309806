/*
 * Runs ScanAndCreateNewConfigCommand on the current model while a waiting dialog is shown. It uses
 * the same handshake as the other menu commands: the base class worker reports one Start state and
 * then waits on the shared lock. The progress handler, on the thread that started the worker,
 * executes the command. It then sets the worker's cancellation flag and pulses the lock, which
 * lets the worker finish.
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
    public class ScanAndCreateConfigMenuCommand : EtherCATConfigCommand, ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ScanAndCreateConfigMenuCommand));
        #region Command Mambers

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            Log.Info(string.Format("CanExecute on ScanAndCreateConfigMenuCommand"));
            // Stores the parameter as the current model for the later handlers; the command is
            // enabled only while the master is offline.
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
            {
                Log.Error("ScanAndCreateConfigMenuCommand EtherCATToolModel == null");
                 return false;
            }
            return (EtherCATToolModel.OnlineMaster == false);
        }

        public void Execute(object parameter)
        {
            EtherCATToolModel = parameter as EtherCATConfigToolModel;
            if (EtherCATToolModel == null)
            {
                Log.Info(string.Format("End Execute on ScanAndCreateConfigMenuCommand EtherCATToolModel == null"));
                return;
            }
            StartProgressBackground();
            WaitingDialog.Start(Properties.Resources.ScanAndCreateConfigLoadingDialog);
        }

        #endregion

        protected override void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Reports the Start state once, then blocks until the progress handler sets
            // cancellation and pulses. The loop condition also catches a pulse that arrives before
            // Wait.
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
            if (e.UserState == null)
            {
                return;
            }
            // A missing state is ignored; any other state value is skipped by the switch.
            StartEditEtherCATConfigState state = (StartEditEtherCATConfigState) e.UserState;
            ICommand createNewFromScanCommand;
            switch (state)
            {
                case StartEditEtherCATConfigState.Start:
                    createNewFromScanCommand = CommandRepository.Instance.GetCommand(typeof(ScanAndCreateNewConfigCommand));
                    // The command is fetched from the repository by type and run before the worker
                    // is released.
                    createNewFromScanCommand.Execute(EtherCATToolModel);
                    System.Windows.Forms.Application.DoEvents();
                    // Setting the cancellation flag and pulsing under the lock is what ends the
                    // wait in WorkerDoWork.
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
