/*
 * Decides whether debugging actions are available; only CanExecute is overridden here. It needs a
 * model whose debug state machine is not in OfflineDebugState, and an active target that is
 * selected, connected and the same object as the debug model's target. The debugger must exist and
 * be in a ready status, and the debug project must match the active project.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;

    public class DebuggingCommand : CommandImpl
    {
        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;

            if (driveModel == null)
            {
                return false;
            }

            /// Is on Debug
            if (driveModel.DebugSM.IsCurrentState(DebugStates.OfflineDebugState))
            {
                return false;
            }

            // check single axis target
            if (driveModel.ActiveTarget == null || !driveModel.SelectedIsActive() || !driveModel.ActiveTarget.Connected)
            {
                return false;
            }

            // The reference comparison needs the debug session's target to be the very same object
            // as the active target.
            if (driveModel.ActiveTarget != driveModel.DebugModel.Target)
            {
                return false;
            }
            
            // The statuses NotInitialized, NotRunning, Initializing, Stopping and TargetSwitching
            // disable the command; any other debugger status passes this test.
            if (driveModel.DebugModel == null || driveModel.DebugModel.Debugger == null || driveModel.DebugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.NotInitialized || driveModel.DebugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.NotRunning || driveModel.DebugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.Initializing
                || driveModel.DebugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.Stopping || driveModel.DebugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.TargetSwitching)
            {
                return false;
            }

            // As a last step, the debug model must be working on the same project that is active.
            if (driveModel != null && !driveModel.IsDebugModelProjectSameAsActiveProject)
            {
                return false;
            }

            return true;
        }
    }
}
