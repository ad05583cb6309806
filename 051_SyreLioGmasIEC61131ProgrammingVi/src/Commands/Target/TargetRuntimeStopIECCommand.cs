/*
 * Stops the runtime on a target and confirms the stop by polling before it marks the target
 * stopped. Execute sends the stop request, then WaitForStopRuntime polls the device. Only when
 * both succeed does it set RuntimeStatus, fire the accessibility and tree refresh events and print
 * a success message. CanExecute applies the same checks as the start command but requires a
 * running runtime instead. It also refuses while the active, connected project uses this target's
 * connection string.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Communication.GMAS;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Parameters;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class TargetRuntimeStopIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Message prefix, also used by the start command.
        /// </summary>
        public const string MaestroTag = "#Maestro";

        public override void Execute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);

            if (pm == null)
                return;

            var target = GetTargetModel(parameter);

            if (target == null)
                return;

            IGMASCommunication com;

            using (new WfCursorKeeper())
            {
                com = MaestroHelper.GetGmasCommunicationFromTarget(target);
                // The && short-circuits: if the stop request fails, no polling happens and failure
                // is reported at once.
                IsOk = MaestroHelper.StopRuntime(com) && WaitForStopRuntime(com);

                if (IsOk)
                {
                    target.Parameters.RuntimeStatus = (uint)RuntimeStatuses.Stopped;    
                    pm.FireUpdateAccessibility();
                    pm.FireRefreshTargetsTreeItem(target);
                    PrintMessage(pm,string.Format(Resources.TargetRuntimeStopIECCommand_Execute_Runtime_stopped_successfully,MaestroTag,target.Name));    
                }
                else
                {
                    PrintMessage(pm, string.Format(Resources.TargetRuntimeStopIECCommand_Execute_Runtime_can_not_be_stoped, MaestroTag, target.Name));    
                }
            }
        }

        /// <summary>
        /// Polls up to 20 times, 300 ms apart, so it gives up after about 6 seconds; the first
        /// check happens only after the first sleep. Application.DoEvents keeps the WinForms
        /// message queue moving between sleeps on the calling thread.
        /// </summary>
        private bool WaitForStopRuntime(IGMASCommunication com)
        {
            const int mscWaitingTime = 300;
            const int cntWaitingTimes = 20;

            for (int i = 0; i < cntWaitingTimes; ++i)
            {
                Application.DoEvents();
                Thread.Sleep(mscWaitingTime);

                if (MaestroHelper.IsRuntimeStopped(com))
                    return true;
            }

            return false;
        }

        #region ICommand implementation
        public override bool CanExecute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);

            if (pm == null)
                return false;

            var target = GetTargetModel(parameter);

            if (target == null)
                return false;

            if (!MaestroHelper.IsGmasCommunicationInfoAccessible(target))
                return false;

            if (MaestroHelper.IsGmasDisconnected(target))
                return false;

            if (MaestroHelper.IsRuntimeStopped(target))
                return false;

            // The same ordinal address check as the disconnect command keeps the runtime of the
            // target used by the open connected project from being stopped here.
            if (pm.ActiveProject != null && pm.ActiveProject.IsProjectConnected &&
                String.CompareOrdinal(pm.ActiveProject.TargetAddress, pm.GetConnectionString(target)) == 0)
                return false;

            return true;
        }
        #endregion
    }
}
