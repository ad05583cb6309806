namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.DriveProgramming.Debugger;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Steps over the current line of the program under debug. Enabled under the same rule as every debugger action.
    /// </summary>
    public class StepOverCommand : DebuggingCommand
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;
            driveModel.DebugModel.Debugger.SendDebugCommand(DebugCommandID.STEP_OVER_COMMAND, null);
        }
    }
}
