/*
 * Expands every node of the tree view taken from the command parameter. The command is enabled
 * only when the parameter yields a project model and a tree view, and some root node is still
 * collapsed.
 */
using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public class ExpandAllTreeNodesIECCommand : BaseCommandEx
    {
        #region Implement BaseCommandEx
        public override void Execute(object parameter)
        {
            var treeView = GetTreeView(parameter);

            // A missing tree view makes the call do nothing.
            if (treeView == null)
            {
                return;
            }

            treeView.ExpandAll();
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
            
            // Only root nodes are checked, so a tree whose roots are all expanded, or an empty
            // tree, disables the command even if deeper nodes are collapsed.
            return treeView.Nodes.Cast<TreeNode>().Any(node => node.IsExpanded == false);
        }
        #endregion
    }
}
