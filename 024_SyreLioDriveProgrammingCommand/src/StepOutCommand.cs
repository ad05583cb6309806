namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.DriveProgramming.Debugger;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Runs the program under debug to the end of the current function. Enabled under the same rule as every debugger action.
    /// </summary>
    public class StepOutCommand : DebuggingCommand
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;
            driveModel.DebugModel.Debugger.SendDebugCommand(DebugCommandID.STEP_OUT_COMMAND, null);
        }
    }
}
