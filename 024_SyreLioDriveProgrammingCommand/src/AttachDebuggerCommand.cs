/*
 * Starts attaching the debugger by moving the debug state machine to AttachStart. CanExecute
 * permits this only from the Idle state, with the selected project active, the active target
 * connected, no debug session running, and the debug model not bound to a different target.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.Command
{
    public class AttachDebuggerCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null)
            {
                return;
            }
            toolModel.DebugSM.ChangeState(DebugStates.AttachStart);
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null)
            {
                return false;
            }
            if (toolModel.DebugSM.CurrentState.State != DebugStates.Idle)
            {
                return false;
            }
            if (toolModel.ActiveProject == null || !toolModel.SelectedIsActive() || toolModel.ActiveTarget == null || !toolModel.ActiveTarget.Connected || toolModel.DebugModel.IsRunning())
            {
                return false;
            }
            if (toolModel.DebugModel.Target != null && toolModel.DebugModel.Target != toolModel.ActiveTarget)
            {
                return false;
            }
            // Attaching is allowed only when a single-axis target reports RUN or STOP; any other
            // status, or a target that is not a SingleAxisTargetModel and so stays UNKNOWN,
            // disables the command.
            if (toolModel.ActiveTarget.Connected)
            {
                SingleAxisTargetModel targetModel = toolModel.ActiveTarget as SingleAxisTargetModel;

                ProgramStatus targetStatus = ProgramStatus.UNKNOWN;

                if (targetModel != null)
                {
                    targetStatus = targetModel.CurrentStatus.ProgramStatus;
                }
                switch (targetStatus)
                {
                    case ProgramStatus.RUN:
                    case ProgramStatus.STOP:
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }
    }
}
