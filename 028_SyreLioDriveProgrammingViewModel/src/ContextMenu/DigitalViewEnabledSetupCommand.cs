/*
 * After the base setup, enables a shown solution tree menu item only when the project it refers to
 * has HexView set to true. This is the opposite condition to the HEX view command.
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
    public class DigitalViewEnabledSetupCommand : DriveUPTreeSetupCommand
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

                // A right-click selection of a Project node names the project, which is resolved
                // through the solution by name. Any other selection, or none, falls back to the
                // tool's selected project.
                if (toolModel.RightClickSelectionResults != null && toolModel.RightClickSelectionResults.SelectedNodeType == TreeNodeType.Project)
                {
                    prj = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);
                }
                else
                {
                    prj = toolModel.SelectedProject;
                }


                // A missing project or a node without a model disables the item, just as HexView
                // false does.
                if (prj != null && node.Model != null && prj.HexView == true)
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
