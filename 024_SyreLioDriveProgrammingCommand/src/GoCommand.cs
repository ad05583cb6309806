/*
 * Calls the model's GoDebugger when CanExecute allows it. CanExecute needs an active target that
 * is selected and connected, a debug model with a debugger, and a single-axis target whose program
 * status is RUNNING.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;

    public class GoCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel model = parameter as DriveUPtoolModel;
            if (model != null)
            {
                model.GoDebugger();
            }
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel model = parameter as DriveUPtoolModel;

            // Any missing piece (model, active target, debug model or debugger) or an active
            // target that is not selected or not connected disables the command.
            if (model == null || model.ActiveTarget == null || !model.SelectedIsActive() || !model.ActiveTarget.Connected || model.DebugModel == null || model.DebugModel.Debugger == null) 
            {
                return false;
            }

            SingleAxisTargetModel singleAxisTarget = model.ActiveTarget as SingleAxisTargetModel;
            // The starting value is not RUNNING, so an active target that is not a
            // SingleAxisTargetModel disables the command.
            ProgramStatus programStatus = ProgramStatus.INVALID_NUMBER_OF_SECTIONS;

            if (singleAxisTarget != null)
            {
                programStatus = singleAxisTarget.CurrentStatus.ProgramStatus;
            }
            if (programStatus != ProgramStatus.RUNNING)
            {
                return false;
            }

            return true;
        }
    }
}
