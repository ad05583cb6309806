namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.DriveProgramming.Debugger;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Steps into the function called on the current line of the program under debug. Enabled under the same rule as every debugger action.
    /// </summary>
    public class StepInCommand : DebuggingCommand
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;
            driveModel.DebugModel.Debugger.SendDebugCommand(DebugCommandID.STEP_IN_COMMAND, null);
        }
    }
}
