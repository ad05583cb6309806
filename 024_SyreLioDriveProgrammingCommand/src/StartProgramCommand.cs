namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Debugger;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// Runs the program downloaded to the active drive from the active project's entry point,
    /// without the debugger.
    /// </summary>
    public class StartProgramCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            string entryPoint = toolModel.ActiveProject.EntryPoint;
            // With no entry point the helper runs main().
            ICallArg[] args = string.IsNullOrEmpty(entryPoint) ? null : new ICallArg[] { new CallArg() { TypeofArg = typeof(string), ArgValue = entryPoint } };
            string command = DebugHelper.BuildCommand(DebugCommandID.EXEQUTE_COMMAND, args);

            string ack, errorCode;
            if (toolModel.ActiveSingleAxisTargetModel.SendCommandCheckErr(command, out ack, out errorCode, 1000))
            {
                toolModel.BuildSM.ChangeState(BuildStates.StartProgram);
            }
            else
            {
                toolModel.InvokeOutputMessage(string.Format("Program '{0}' could not be started on drive '{1}'", toolModel.ActiveProject.ProjectName, toolModel.ActiveTarget.Name));
            }
        }

        /// <summary>
        /// Needs the active project on the connected active drive, no debug session, and a drive
        /// whose program is not running.
        /// </summary>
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

            SingleAxisTargetModel target = toolModel.ActiveSingleAxisTargetModel;
            if (target == null || !target.Connected || target.DataLoadOn || target.CurrentStatus.ProgramStatus == ProgramStatus.RUNNING)
            {
                return false;
            }

            return toolModel.BuildSM.CanChangeState(BuildStates.StartProgram);
        }
    }
}
