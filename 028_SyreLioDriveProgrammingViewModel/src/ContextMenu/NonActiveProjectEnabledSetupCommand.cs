/*
 * Enables a shown solution tree menu item only when the node's project differs from the tool's
 * selected project, and disables it otherwise. This is the counterpart of the active-project check
 * and replaces the base setup's Enabled value.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class NonActiveProjectEnabledSetupCommand : DriveUPTreeSetupCommand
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
                // Projects are compared by ProjectID. With no selected project or no node model,
                // the item is disabled rather than treated as non-active.
                if (electronicGearingTool.SelectedProject != null && node.Model != null && node.Model.ProjectID != electronicGearingTool.SelectedProject.ProjectID)
                {
                    _model.Enabled = true;
                }
                else
                {
                    _model.Enabled = false;
                }
            }
        }
    }
}
