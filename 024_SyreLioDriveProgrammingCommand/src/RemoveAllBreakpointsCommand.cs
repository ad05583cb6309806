/*
 * Clears every breakpoint of the selected project, both on the connected target and in the project
 * model. CanExecute requires an active target, a selected project with a compilation mode and an
 * active program, and at least one breakpoint. It also requires an active editor showing that
 * program and no data load on a single-axis target. After removal, the project's breakpoints are
 * refreshed and an UpdateToolModelUIEvent is published with the workspace.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.Core.Programs;
    using SyreLio.ErrorProcessing;
    using SyreLio.Core.UI.Tree;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Controller.Command;
    using System.Linq;

    public class RemoveAllBreakpointsCommand : CommandImpl
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel workSpaceModel = parameter as DriveUPtoolModel;
            // Remove from target
            if (workSpaceModel.ActiveTarget != null && workSpaceModel.ActiveTarget.Connected && workSpaceModel.DebugModel != null)
            {
                // The target side is cleared only when the target is connected and a debug model
                // exists; the project side below is cleared regardless.
                workSpaceModel.DebugModel.RemoveAllBreakpoints(null);
            }

            // Remove from the selected project
            workSpaceModel.SelectedProject.RemoveAllBreakpoints();

            workSpaceModel.RefreshBreakpoints(workSpaceModel.SelectedProject);
            Core.Base.Prism.Messenger.Instance.GetEvent<Tools.Model.UpdateToolModelUIEvent>().Publish(workSpaceModel);
        }

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var workSpaceModel = parameter as DriveUPtoolModel;

            if (workSpaceModel == null || workSpaceModel.ActiveTarget == null || workSpaceModel.SelectedProject == null || 
                workSpaceModel.SelectedProject.Mode == CompilationMode.None || string.IsNullOrEmpty(workSpaceModel.SelectedProject.ActiveProgramPath))
            {
                return false;
            }

            if (workSpaceModel.ActiveEditorModel == null)
            {
                return false;    
            }

            // With no breakpoints the command is disabled, so it never runs on an empty list.
            if (workSpaceModel.SelectedProject.Breakpoints.Count == 0)
            {
                return false;
            }

            // Breakpoints are cleared only while the editor shows the project's active program
            // file, and the paths are compared with exact string equality.
            if (workSpaceModel.ActiveEditorModel.FilePath != workSpaceModel.SelectedProject.ActiveProgramPath)
            {
                return false;
            }

            SingleAxisTargetModel target = workSpaceModel.ActiveTarget as SingleAxisTargetModel;
            // The command is disabled while a single-axis target is loading data; other target
            // types skip this check.
            if (target != null && target.DataLoadOn)
            {
                return false;
            }

            return true;
        }
    }
}
