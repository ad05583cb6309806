/*
 * Decides whether a workspace-tree node's target can take this command and, when it can, runs the
 * attached action on that target and then refreshes its tree node. CanExecute works through a
 * chain of guards. The node must carry a connected Maestro target that is a MaestroTargetModel
 * with GMAS communication. No firmware or resource-file download may be in progress on its MMC
 * connection, and polling threads must not be disabled. Only then does it read the device's
 * operation mode, granting the command only when that value is 1. Execute needs Action to
 * implement IActionBaseExt<TargetModel>.
 */
using System;
using System.Windows.Input;
using SyreLio.Workspace.Command;

using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;



namespace SyreLio.Workspace.Command
{

    public class OpModeCommand : ICommand
    {
        /// <summary>
        /// Identifier for the command; it is a static field, not a constant, so it can be
        /// reassigned at run time.
        /// </summary>
        public static string OpModeId = "OpModeCommand";
        private EventHandler _canExecuteChanged;

        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

            if (wtn == null || wtn.Target == null)
            {
                return false;
            }
            if (!wtn.Target.IsMaestro() || !wtn.Target.Connected)
                return false;

            MaestroTargetModel gmasTarget = wtn.Target as MaestroTargetModel;

            if (gmasTarget == null)
                return false;

            IGMASCommunication communication = wtn.Target.Communication as IGMASCommunication;

            if (communication == null)
                return false;

            // The MMC connection is found by the communication handle; when none is found, the
            // download checks are skipped and do not block the command.
            MMCConnection mmcConnection = MMCConnection.GetConnection(communication.ConnectionHandle);
            if(mmcConnection!=null)
            {
                if(mmcConnection.FWInProcess||mmcConnection.DlResFileInProcess)
                {
                    return false;
                }
            }

            if (gmasTarget.DisablePollingThreads)
                return false;
            
            // Get the operation mode, and according to it decide if the command is available.
            GMAS_ERROR error = new GMAS_ERROR();
            int opMode;
            // The mode is read from the device on every CanExecute call; any result other than
            // COMMAND_OK disables the command, whatever opMode holds.
            Communication.Base.COMMAND_RESULT result = communication.GetGMASOperationMode(out opMode, ref error);
            if (result == Communication.Base.COMMAND_RESULT.COMMAND_OK)
            {
                if (opMode == 1)
                {
                    // CanExecute also writes target state: seeing mode 1 while IsOperationalMode
                    // is still true resets the flag to false, so the flag follows the value just
                    // read.
                    if (gmasTarget.IsOperationalMode)
                    {
                        gmasTarget.IsOperationalMode = false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {

                return false;

            }

           
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChanged;
                // Lock-free subscribe: the combined delegate is stored only if the field still
                // holds the snapshot it was built from; otherwise the loop retries with the value
                // CompareExchange returned, so concurrent subscriptions are not lost.
                do
                {
                    handler2 = canExecuteChanged;
                    EventHandler handler3 = (EventHandler)System.Delegate.Combine(handler2, value);
                    canExecuteChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChanged, handler3, handler2);
                }
                while (canExecuteChanged != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChanged;
                do
                {
                    handler2 = canExecuteChanged;
                    EventHandler handler3 = (EventHandler)System.Delegate.Remove(handler2, value);
                    canExecuteChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChanged, handler3, handler2);
                }
                while (canExecuteChanged != handler2);
            }
        }

        public void Execute(object parameter)
        {
            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

            if (wtn == null || wtn.Target == null)
            {
                return;
            }

            if (!(this.Action is IActionBaseExt<TargetModel>))
                return;

            (this.Action as IActionBaseExt<TargetModel>).Execute(wtn.Target);

            MainModel.Instance.Workspace.RefreshWorkspaceTreeNode(wtn.Target);
        }


        #endregion

        public IActionBase Action { get; set; }

    }
}
