/*
 * Collapses the whole tree view taken from the command parameter. The command is enabled only when
 * the parameter yields both a project model and a tree view, and at least one root node is
 * expanded.
 */
using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class CollapseAllTreeNodesIECCommand : BaseCommandEx
    {
        #region Implement BaseCommandEx
        public override void Execute(object parameter)
        {
            TreeView treeView = GetTreeView(parameter);

            // Without a tree view there is nothing to collapse, so the call does nothing.
            if (treeView == null)
            {
                return;
            }

            treeView.CollapseAll();
        }

        public override bool CanExecute(object parameter)
        {
            if (GetProjectModel(parameter) == null)
            {
                return false;
            }

            TreeView treeView = GetTreeView(parameter);

            if (treeView == null)
            {
                return false;
            }
            
            // Only top-level nodes are checked, and an empty tree returns false, so the command is
            // then disabled.
            return treeView.Nodes.Cast<TreeNode>().Any(node => node.IsExpanded);
        }
        #endregion
    }
}
