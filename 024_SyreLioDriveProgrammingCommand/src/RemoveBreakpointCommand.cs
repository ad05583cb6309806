namespace SyreLio.DriveProgramming.Command
{
    using System;
    using SyreLio.Core.Base.Prism;
    using SyreLio.Core.Programs;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Tools.Model;

    /// <summary>
    /// Removes the breakpoint at the caret line of the active program, and from the drive as well
    /// when a debug session for this project is live.
    /// </summary>
    public class RemoveBreakpointCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            DriveProjectModel projectModel = toolModel.GetProjectModel(toolModel.ActiveEditorModel);
            try
            {
                if (projectModel != null)
                {
                    int editorLineNumber = DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel);
                    projectModel.RemoveBreakpoint(toolModel.SelectedProject.ActiveProgramPath, editorLineNumber);

                    // The project keeps one-based lines, the drive zero-based ones.
                    if (toolModel.ActiveTarget != null && toolModel.ActiveTarget.Connected && toolModel.DebugModel != null && toolModel.DebugModel.IsRunning()
                        && toolModel.SelectedIsActive() && toolModel.IsDebugModelProjectSameAsActiveProject)
                    {
                        toolModel.DebugModel.RemoveBreakpoint(editorLineNumber - 1);
                    }
                }
            }
            finally
            {
                toolModel.RefreshBreakpoints(projectModel);
                Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(toolModel);
            }
        }

        /// <summary>
        /// Needs the active program open in the active editor with a breakpoint on the caret line,
        /// and no data load on the drive.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null || toolModel.SelectedProject == null || String.IsNullOrEmpty(toolModel.SelectedProject.ActiveProgramPath))
            {
                return false;
            }
            if (toolModel.ActiveEditorModel == null || toolModel.ActiveEditorModel.FilePath != toolModel.SelectedProject.ActiveProgramPath)
            {
                return false;
            }
            int editorLineNumber = DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel);
            if (editorLineNumber < 1 || !toolModel.SelectedProject.IsBreakpointOnLine(editorLineNumber))
            {
                return false;
            }
            SingleAxisTargetModel target = toolModel.ActiveTarget as SingleAxisTargetModel;
            if (target != null && target.DataLoadOn)
            {
                return false;
            }
            return true;
        }
    }
}
