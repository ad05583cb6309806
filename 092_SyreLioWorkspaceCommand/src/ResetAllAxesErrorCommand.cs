/*
 * Resets PLC errors on each axis of a Maestro node whose status has the 0x400 PLC bit set, then
 * reports any axes whose reset failed in one error message. CanExecute defers to
 * ResetMaestroCriticalErrorCommand: while that command is available, this one is not. Execute
 * builds a fresh list of failed axis names, calls ResetPlcError for each flagged axis, and
 * CheckErrorsDuringResetErrors turns that list into a dialog. The list is instance state shared by
 * these methods, so ResetPlcError relies on Execute having created it.
 */
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base.Elements;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Command.Properties;
using SyreLio.Workspace.Model.WorkspaceTree;
using System.Collections.Generic;

namespace SyreLio.Workspace.Command
{
    public class ResetAllAxesErrorCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ResetAllAxesErrorCommand));

        #region Input Parameters
        /// <summary>
        /// Names of axes whose reset threw an MMCException during the latest Execute; it stays null
        /// until the first Execute.
        /// </summary>
        private List<string> errorsResettingPlc;
        #endregion

        #region ICommand Members
        //WorkspaceTreeNodeModel
        public bool CanExecute(object parameter)
        {
            ResetMaestroCriticalErrorCommand resetDialogCmd = new ResetMaestroCriticalErrorCommand();
            if(resetDialogCmd.CanExecute(parameter))
            {
                return false;
            }

            // Null when the parameter is not a node, has no target, the target is not a
            // MaestroTargetModel, or its Axes is null.
            List<TargetModel> maestroAxes = GetMaestroAxes(parameter);
            if (maestroAxes == null)
            {
                return false;
            }

            // Available as soon as one axis has the bit set; targets that are not
            // GMASNetworkTargetModel or lack a CurrentStatus are skipped.
            foreach (TargetModel trg in maestroAxes)
            {
                GMASNetworkTargetModel axis = trg as GMASNetworkTargetModel;
                if (axis != null &&                                         // Axis exist
                    axis.CurrentStatus != null &&                           // Status exist
                    (axis.CurrentStatus.PLCStatus & 0x400) != 0)            // Plc error exist
                {
                    return true;
                }
            }

            return false;
        }

        private static List<TargetModel> GetMaestroAxes(object parameter)
        {
            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;
            if (wtn == null || wtn.Target == null)
            {
                return null;
            }

            MaestroTargetModel maestro = wtn.Target as MaestroTargetModel;
            if (maestro == null || maestro.Axes == null)
            {
                return null;
            }

            return maestro.Axes;
        }

        public void Execute(object parameter)
        {
            errorsResettingPlc = new List<string>();

            List<TargetModel> maestroAxes = GetMaestroAxes(parameter);
            if (maestroAxes == null)
            {
                return;
            }

            foreach (TargetModel trg in maestroAxes)
            {
                GMASNetworkTargetModel axis = trg as GMASNetworkTargetModel;
                if (axis != null &&                                         // Axis exist
                    axis.CurrentStatus != null &&                           // Status exist
                    (axis.CurrentStatus.PLCStatus & 0x400) != 0)            // Plc error exist
                {
                    ResetPlcError(axis);
                }
            }

            CheckErrorsDuringResetErrors();
        }

        private void CheckErrorsDuringResetErrors()
        {
            // Check if any errors have been done
            if (errorsResettingPlc.Count == 0)
            {
                return;
            }

            // Sorting the axes names
            errorsResettingPlc.Sort();

            DeviceErrorMessage errorMessage = new DeviceErrorMessage()
            {
                Details = string.Format(Resource.ResetAllPlcFailedDescription, string.Join(" , ", errorsResettingPlc)),
                ErrorMessage = Resource.ResetAllPlcFailedTitle,
                Resolution = Resource.ResetAllPlcFailedResolution
            };

            ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
        }

        public void ResetPlcError(GMASNetworkTargetModel trg)
        {
            try
            {
                // Prefers the Axis object and falls back to MmcNode. When both are null it only
                // logs, so that axis never enters the failure list.
                if (trg.Axis != null)
                {
                    trg.Axis.ResetAsync();
                }
                else if (trg.MmcNode != null)
                {
                    trg.MmcNode.ResetAsync();
                }
                else
                {
                    log.Error("GMASNetworkTargetModel communication object is null");
                }
            }
            catch (System.Exception e)
            {
                // MMCException failures are collected for the user-facing summary; any other
                // exception is only logged and does not appear in it.
                if (e is MMCException)
                {
                    errorsResettingPlc.Add(trg.Name);
                }
                else
                {
                    log.Error(e);
                }
            }
        }

        public event System.EventHandler CanExecuteChanged;
        #endregion
    }
}
