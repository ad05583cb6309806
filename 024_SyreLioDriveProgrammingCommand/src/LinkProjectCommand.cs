/*
 * Links a drive project to the target node the user right-clicked in the solution tree. Execute
 * first reuses CanExecute, then refuses while a debug session runs on that target. It then offers
 * the solution's projects in a modal list and, if the target already has a project, asks before
 * running ClearProjectFromTargetCommand on the same workspace model. The chosen project's link is
 * stored through UserProgramModel under the target's node name, and that project becomes the
 * selected one. The target is identified only by RightClickSelectionResults.SelectedNodeName, so
 * that selection must still be current when Execute runs.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.Linq;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using System.Windows.Forms;
    using SyreLio.ErrorProcessing;
    using SyreLio.Controller.Command;
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.DriveProgramming.Debugger;
    using SyreLio.Core.UI.Tree;
    using MessagePanel = SyreLio.Core.UI.DynamicDialog.MessagePanel;
    using SyreLio.Core.UI.DynamicDialog;

    public class LinkProjectCommand : CommandImpl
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

            var workspaceModel = parameter as DriveUPtoolModel;

            // This second debug guard is phrased against ActiveTarget. It fires only when the
            // right-clicked node name equals the active target's name, the debugger is running,
            // and the debug session belongs to the active target; the user then gets the
            // "projectUnableAttach" error naming the node.
            if (workspaceModel.ActiveTarget != null && workspaceModel.ActiveTarget.Name == workspaceModel.RightClickSelectionResults.SelectedNodeName
                && workspaceModel.DebugModel.Debugger.IsRunning && workspaceModel.DebugModel.Target == workspaceModel.ActiveTarget)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "projectUnableAttach", workspaceModel.RightClickSelectionResults.SelectedNodeName);
                return;
            }

            var projects = new ObservableStringListWithSelection();
            // ToArray snapshots the project list before sorting by ProjectName, so the dialog
            // shows names alphabetically; for example, projects "Pump" and "Axis" appear as
            // "Axis", "Pump".
            IOrderedEnumerable<DriveProjectModel> AllProjects = workspaceModel.Solution.ProjectList.ToArray().OrderBy(x=>x.ProjectName);
            foreach (DriveProjectModel pr in AllProjects)
            {
                projects.Add(pr.ProjectName);
            }

            // The first name is preselected, so pressing OK without choosing links the
            // alphabetically first project. With no projects, CurrentItem stays empty and the
            // check below ends the command.
            projects.FirstAsCurrent();
            bool res = InputSimpleListPanel.ShowModal(projects, "Links", 280, 240);
            // Cancelling the list dialog leaves the target untouched.
            if (!res)
            {
                return;
            }

            if (string.IsNullOrEmpty(projects.CurrentItem))
            {
                return;
            }

            // An existing relationship with a non-null Project means the target is already linked.
            // Replacing it requires OK in the question panel; any other answer leaves the old link
            // in place.
            DriveProjectRelationshipModel driveProjectRelationshipModel = workspaceModel.UserProgramModel.GetModelByTargetName(workspaceModel.RightClickSelectionResults.SelectedNodeName);
            if (driveProjectRelationshipModel != null && driveProjectRelationshipModel.Project != null)
            {
                if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.Attach_Project_to_Target, "Targets: " + driveProjectRelationshipModel.Target + " already contain attached project. Do you want to replace them?", MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }
                var cp = CommandRepository.Instance.GetCommand(typeof(ClearProjectFromTargetCommand));
                cp.Execute(workspaceModel);   
            }

            // Attach the project to the target
            DriveProjectModel projectToLink = workspaceModel.Solution.GetProjectByName(projects.CurrentItem);
            // If the chosen name no longer resolves to a project, nothing is linked and
            // SelectedProject is not changed.
            if (projectToLink != null)
            {
                workspaceModel.UserProgramModel.LinkProjectToTarget(workspaceModel.RightClickSelectionResults.SelectedNodeName, projectToLink.GetLink());
                workspaceModel.SelectedProject = projectToLink;
            }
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
            var workspaceModel = parameter as DriveUPtoolModel;
            if (workspaceModel == null)
            {
                return false;
            }

            // This resolves the target behind the context menu, so the debug check below compares
            // against the object the debug model holds.
            var target = DriveProgrammingUtils.GetContextMenuTargetModel(workspaceModel);

            // Validate the menu was clicked on target node
            if (workspaceModel.RightClickSelectionResults == null || workspaceModel.RightClickSelectionResults.SelectedNodeType != TreeNodeType.Target)
            {
                return false;
            }

            // Verify there is no running debug on this target
            if (workspaceModel.DebugModel != null && workspaceModel.DebugModel.Target == target && workspaceModel.DebugModel.Debugger.IsRunning)
            {
                return false;
            }

            // The command is enabled only for a right-clicked Target node that is not being
            // debugged; a missing DebugModel counts as not debugging.
            return true;
        }
    }
}
