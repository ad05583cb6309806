/*
 * Removes the link between a target and its linked project, then refreshes the target's tree item
 * and the accessibility of commands. It is enabled only when a project is linked to the target and
 * that project is not connected.
 */
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Parameters;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class UnlinkProjectFromTargetIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var target = GetTargetModel(parameter);

            if (target == null)
                return;

            var pm = GetProgrammingModel(parameter);

            if (pm == null)
                return;

            var project = pm.GetLinkedProject(target);

            // When no project is linked, nothing happens and no refresh events fire.
            if (project == null)
                return;

            pm.UnlinkProjectFromTarget(target, project);
            // The refresh comes after the unlink so that the tree and the enabled state of
            // commands reflect the removed link.
            pm.FireRefreshTargetsTreeItem(target);
            pm.FireUpdateAccessibility();
        }
        
        #region ICommand implementation
        public override bool CanExecute(object parameter)
        {
            var target = GetTargetModel(parameter);

            if (target == null)
                return false;

            var pm = GetProgrammingModel(parameter);

            if (pm == null)
                return false;

            ProjectModel pr = pm.GetLinkedProject(target);

            return pr != null && pr.IsProjectNotConnected;
        }
        #endregion
    }
}
