/*
 * Detaches a running debugger by calling the model's DetachDebugger, once CanExecute allows it.
 * CanExecute needs an active project and a connected active target that is the debug session's
 * single-axis target. The debugger must be running on the active project, and the target's program
 * status must be RUNNING or STOPPED.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;

    public class DetachDebuggerCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;

            // The cast cannot give null here, because CanExecute returns false for any parameter
            // that is not a DriveUPtoolModel.
            driveModel.DetachDebugger();
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;

            if (driveModel == null)
            {
                return false;
            }

            //check has project and target
            if (driveModel.ActiveProject == null || driveModel.ActiveTarget == null || !driveModel.ActiveTarget.Connected)
            {
                return false;
            }

            // The debug session must belong to the active project and must be running.
            if (!driveModel.IsDebugModelProjectSameAsActiveProject || !driveModel.DebugModel.IsRunning())
            {
                return false;
            }

            // The active target must be the very object the debug session runs on.
            if (driveModel.ActiveTarget != driveModel.DebugModel.SingleAxisTarget)
            {
                return false;
            }

            if (driveModel.ActiveTarget.Connected)
            {
                SingleAxisTargetModel singleAxisTarget = driveModel.ActiveTarget as SingleAxisTargetModel;
                // The starting value is neither RUNNING nor STOPPED, so an active target that is
                // not a SingleAxisTargetModel makes the switch return false.
                ProgramStatus programStatus = ProgramStatus.INVALID_NUMBER_OF_SECTIONS;

                if (singleAxisTarget != null)
                {
                    programStatus = singleAxisTarget.CurrentStatus.ProgramStatus;
                }
                // Only RUNNING and STOPPED allow detaching; every other program status disables
                // the command.
                switch (programStatus)
                {
                    case ProgramStatus.RUNNING:
                    case ProgramStatus.STOPPED:
                        break;

                    default:
                        return false;
                }
            }

            return true;
        }
    }
}
