/*
 * Links a programming project to a target. The project is chosen automatically when only one
 * exists, and otherwise through the ProjectSelector dialog. The link is then stored, and the
 * target tree item, the project selection and command accessibility are refreshed.
 */
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Target.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class LinkProjectToTargetIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var target = GetTargetModel(parameter);
            if (target == null)
            {
                return;
            }

            var programming = GetProgrammingModel(parameter);
            if (programming == null)
            {
                return;
            }

            var projects = programming.Projects;
            if (projects == null)
            {
                return;
            }

            // The currently linked project is passed as the excluded project, so the dialog offers
            // only the other projects. A cancelled dialog returns null and nothing changes.
            var projectToUse = (projects.Count == 1 ? projects.GetFirstProject() : ProjectSelector.ShowModal(projects, null, programming.GetLinkedProject(target)));
            if (projectToUse == null)
            {
                return;
            }

            programming.LinkProjectToTarget(target, projectToUse);
            programming.FireRefreshTargetsTreeItem(target);
            // The project is looked up in the POU tree only if selecting it succeeded.
            if (programming.SelectProject(projectToUse))
            {
                programming.FireFindPouInTheTree(projectToUse);
            }
            programming.FireUpdateAccessibility();
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
            {
                return false;
            }

            // No linking while the active project is connected.
            if (programming.ActiveProject != null && programming.ActiveProject.IsProjectConnected)
            {
                return false;
            }

            var projects = programming.Projects;
            if (projects == null || projects.Count == 0)
            {
                return false;
            }

            var target = GetTargetModel(parameter);
            if (target == null)
            {
                return false;
            }

            var projectTarget = programming.GetLinkedProject(target);
            // Enabled when the target has no linked project, or when there is more than one
            // project, so one remains after the linked one is excluded. A linked target with
            // exactly one project available stays disabled.
            return projectTarget == null || projects.Count > 1;
        }
    }
}
