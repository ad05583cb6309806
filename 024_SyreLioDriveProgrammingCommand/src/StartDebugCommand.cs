namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// Starts debugging the active project on the connected active drive; the debug state machine
    /// builds and downloads the program first when it is out of date.
    /// </summary>
    public class StartDebugCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            toolModel.DebugSM.ChangeState(DebugStates.StartDebugging);
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null || toolModel.DebugModel == null || toolModel.DebugModel.IsRunning())
            {
                return false;
            }

            if (toolModel.ActiveProject == null || string.IsNullOrEmpty(toolModel.ActiveProject.ActiveProgramPath) || !toolModel.SelectedIsActive())
            {
                return false;
            }

            SingleAxisTargetModel target = toolModel.ActiveTarget as SingleAxisTargetModel;
            if (target == null || target.DataLoadOn)
            {
                return false;
            }

            return toolModel.DebugSM.CanChangeState(DebugStates.StartDebugging);
        }
    }
}
