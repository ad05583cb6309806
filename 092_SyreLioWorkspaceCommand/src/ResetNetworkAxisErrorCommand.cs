/*
 * Resets the error of a GMAS network axis or group chosen in the workspace tree. The command is
 * enabled only when the device reports an error. CanExecute reads the axis PLC status bits or the
 * group state. Execute resets through the axis model or the group's MMC object. MMC library
 * exceptions become a device error message, built with the parent maestro's version and shown to
 * the user; any other exception is only logged.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Command
{
    public class ResetNetworkAxisErrorCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ResetNetworkAxisErrorCommand));
        #region Command members


        public bool CanExecute(object parameter)
        {
            // A non-node parameter, including null, becomes null and disables the command.
            WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel;

            if (workspaceTreeItem == null || workspaceTreeItem.Target == null)
                return false;

            // reset axix error(only if error presnt) should be possible only for axix and in case of AxisError state
            if (workspaceTreeItem.Target is GMASNetworkTargetModel)
            {
                GMASNetworkTargetModel target = workspaceTreeItem.Target as GMASNetworkTargetModel;
                // Without a status snapshot the command stays disabled.
                if (target.CurrentStatus == null)
                {
                    return false;
                }
                else
                {
                    // PLCStatus is a bit mask: with the AxisError bit set alongside other bits the
                    // AND is nonzero and the result is true, while a status with only other bits
                    // gives zero and false.
                    return ((target.CurrentStatus.PLCStatus & (uint)MMCPLCStatuses.AxisError) !=0);
                }

            }
            else if (workspaceTreeItem.Target is GMASGroupTargetModel)
            {
                GMASGroupTargetModel target = workspaceTreeItem.Target as GMASGroupTargetModel;
                if (target.CurrentStatus == null)
                {
                    return false;
                }
                else
                {
                    // Both enums are compared as integers, so only the exact GSERROR state enables
                    // the reset.
                    return (((int)target.CurrentStatus.GroupState == (int)MMCGroupStates.GSERROR));
                }

            }

            // Targets of any other type are never eligible.
            return false;
        }


        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel;
            // Invalid input is logged and ignored rather than thrown.
            if (workspaceTreeItem == null || workspaceTreeItem.Target == null)
            {
                log.Error("Target is not GMASNetworkTargetModel");
                return;
            }

            try
            {
                if (workspaceTreeItem.Target is GMASNetworkTargetModel)
                {
                    GMASNetworkTargetModel target = workspaceTreeItem.Target as GMASNetworkTargetModel;
                    target.Reset();
                }

                else if (workspaceTreeItem.Target is GMASGroupTargetModel)
                {
                    GMASGroupTargetModel mmcGroup = workspaceTreeItem.Target as GMASGroupTargetModel;
                    // A group model with no MMC group object is skipped without any message.
                    if (mmcGroup.MmcGroup != null)
                    {
                        mmcGroup.MmcGroup.GroupReset();
                    }

                }
            }
            catch (Exception ex)
            { 
                if( ex is MMCException)
                {
                    // The parent maestro is looked up by name so that its version can select the
                    // error text.
                    var Maestro = MainModel.Instance.Workspace.Targets.GetTarget(workspaceTreeItem.Target.ParentGMASName);
                    DeviceErrorMessage deviceErrorMessage;
                    // "Default" is passed as the version when no parent maestro is found.
                    DeviceErrorProcessor.Instance.CreateMaestroError(ex as MMCException, Maestro != null ? Maestro.Version : "Default", out deviceErrorMessage);
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                }
                else
                {
                    // Non-MMC failures are logged only; the user sees nothing.
                    log.Error(ex);
                }
            }           
        }     


        #endregion

       }
}
