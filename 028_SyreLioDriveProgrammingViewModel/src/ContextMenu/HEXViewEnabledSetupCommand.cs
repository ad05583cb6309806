/*
 * After the base setup, enables a shown solution tree menu item only when its project has HexView
 * set to false. This is the inverse of the digital view command, so at most one of the two is
 * enabled for the same project.
 */
using SyreLio.Core.UI.ContextMenus;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.Tree;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    public class HEXViewEnabledSetupCommand : DriveUPTreeSetupCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            DriveUPTreeMenuItemModel item = _model as DriveUPTreeMenuItemModel;
            SolutionTreeNodeModel node = _node as SolutionTreeNodeModel;
            if (item != null && item.ShowItem && node != null)
            {
                var toolModel = node.TreeModel.ToolModel;
                DriveProjectModel prj = null;

                // A right-clicked Project node is looked up in the solution by its name; any other
                // selection, or none, uses the tool's selected project.
                if (toolModel.RightClickSelectionResults != null && toolModel.RightClickSelectionResults.SelectedNodeType == TreeNodeType.Project)
                {
                    prj = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);
                }
                else
                {
                    prj = toolModel.SelectedProject;
                }

                // If HexView is already true, or there is no project or node model, the item is
                // disabled.
                if (prj != null && node.Model != null && prj.HexView == false)
                {
                    item.Enabled = true;
                }
                else
                {
                    item.Enabled = false;
                }
            }
        }
    }
}
