/*
 * Starts the runtime on a target over its GMAS communication link, then marks the target as
 * running and refreshes the UI; on failure it only prints a message. CanExecute requires a
 * programming model, a target with accessible communication info, a connected target and a stopped
 * runtime, so start is offered only while the runtime is stopped.
 */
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
    public class TargetRuntimeStartIECCommand : BaseCommandEx
    {
        /// <summary>
        /// When true, which the constructor makes the default, StartRuntime receives "/wait"; when
        /// false it receives an empty string.
        /// </summary>
        public bool StartSuspended { get; set; }

        public TargetRuntimeStartIECCommand()
        {
            StartSuspended = true;
        }

        public override void Execute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);

            if (pm == null)
                return;

            var target = GetTargetModel(parameter);

            if (target == null)
                return;

            IGMASCommunication com;

            // The whole start sequence runs inside the WfCursorKeeper scope, which is disposed
            // even if a call throws.
            using (new WfCursorKeeper())
            {
                com = MaestroHelper.GetGmasCommunicationFromTarget(target);
                IsOk = MaestroHelper.StartRuntime(com, StartSuspended ? "/wait" : string.Empty);

                if (IsOk)
                {
                    // The status is set locally rather than read back from the device, and it is
                    // set before the two Fire calls so that accessibility and the tree item both
                    // see Running.
                    target.Parameters.RuntimeStatus = (uint)RuntimeStatuses.Running;
                    pm.FireUpdateAccessibility();
                    pm.FireRefreshTargetsTreeItem(target);
                    // The message reuses the stop command's tag constant, so both commands print
                    // under the same prefix.
                    PrintMessage(pm, string.Format(Resources.TargetRuntimeStartIECCommand_Execute_Runtime_started_successfully,TargetRuntimeStopIECCommand.MaestroTag,target.Name));    
                }
                else
                {
                    PrintMessage(pm, string.Format(Resources.TargetRuntimeStartIECCommand_Execute_Runtime_can_not_be_started,TargetRuntimeStopIECCommand.MaestroTag,target.Name));    
                }
            }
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

            return MaestroHelper.IsRuntimeStopped(target);
        }
        #endregion
    }
}
