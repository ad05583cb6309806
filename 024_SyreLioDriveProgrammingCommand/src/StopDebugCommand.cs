namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// Stops the debug session on the active drive; without one, kills the program running there.
    /// </summary>
    public class StopDebugCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (IsDebugging(toolModel))
            {
                toolModel.DebugModel.StopDebugSession();
                toolModel.DebugSM.ChangeState(DebugStates.StopDebug);
                toolModel.DebugSM.ChangeState(DebugStates.Idle);
                return;
            }

            // "KL" kills the program, as the build does before it downloads.
            string ack, errorCode;
            if (toolModel.ActiveSingleAxisTargetModel.SendCommandCheckErr("KL", out ack, out errorCode, 1000))
            {
                toolModel.BuildSM.ChangeState(BuildStates.StopRun);
            }
        }

        /// <summary>
        /// Needs the connected active drive with a debug session on it, or a program that runs or
        /// is stopped there.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null || toolModel.DebugModel == null)
            {
                return false;
            }

            SingleAxisTargetModel target = toolModel.ActiveSingleAxisTargetModel;
            if (target == null || !target.Connected)
            {
                return false;
            }

            if (IsDebugging(toolModel))
            {
                return true;
            }

            ProgramStatus status = target.CurrentStatus.ProgramStatus;
            return status == ProgramStatus.RUN || status == ProgramStatus.STOP;
        }

        private static bool IsDebugging(DriveUPtoolModel toolModel)
        {
            return toolModel.DebugModel.IsRunning() && toolModel.DebugModel.Target == toolModel.ActiveTarget;
        }
    }
}
