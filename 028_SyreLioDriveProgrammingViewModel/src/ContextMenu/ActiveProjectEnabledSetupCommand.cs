/*
 * Refines a solution tree menu item after the shared base setup. The item keeps the Enabled state
 * the base gave it only when the node's project is the tool's selected project; otherwise it is
 * disabled.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class ActiveProjectEnabledSetupCommand : DriveUPTreeSetupCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            DriveUPTreeMenuItemModel item = _model as DriveUPTreeMenuItemModel;
            SolutionTreeNodeModel node = _node as SolutionTreeNodeModel;

            // OK to activate
            if (item != null && item.ShowItem && node != null)
            {
                var electronicGearingTool = node.TreeModel.ToolModel;
                // Matching ProjectIDs, e.g. both 7, return early and keep the base result. A null
                // selected project or node model falls through to disabling.
                if (electronicGearingTool.SelectedProject != null && node.Model != null && node.Model.ProjectID == electronicGearingTool.SelectedProject.ProjectID)
                    return;

                _model.Enabled = false;
            }
        }

    }
}
