namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;

    /// <summary>
    /// Runs the active program on the active drive up to the caret line; a program not under
    /// debug gets a debug session first (see DebugModel.RunToCursor).
    /// </summary>
    public class RunToCursorCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            int line = DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel);
            toolModel.DebugModel.RunToCursor(line, toolModel.ActiveTarget, toolModel.ActiveProject);
        }

        /// <summary>
        /// Needs a debug build of the active project, its program in the active editor with the
        /// caret on a line, and the connected active drive, which a running session must be on.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null || toolModel.DebugModel == null || toolModel.DebugModel.Debugger == null)
            {
                return false;
            }

            DriveProjectModel project = toolModel.ActiveProject;
            if (project == null || project.Mode == CompilationMode.RELEASE || string.IsNullOrEmpty(project.ActiveProgramPath) || !toolModel.SelectedIsActive())
            {
                return false;
            }

            if (toolModel.ActiveEditorModel == null || toolModel.ActiveEditorModel.FilePath != project.ActiveProgramPath
                || DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel) < 1)
            {
                return false;
            }

            SingleAxisTargetModel target = toolModel.ActiveTarget as SingleAxisTargetModel;
            if (target == null || !target.Connected || target.DataLoadOn)
            {
                return false;
            }

            return !toolModel.DebugModel.IsRunning() || toolModel.DebugModel.Target == target;
        }
    }
}
