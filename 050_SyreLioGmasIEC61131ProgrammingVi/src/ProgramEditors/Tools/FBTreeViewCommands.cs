/*
 * Two commands act on a tree of blocks through an owner found in the command parameter, which is
 * expected to be an object array that holds a FunctionBlocksDepositary among its items. Each
 * Execute looks up the owner and hands the work to it, and does nothing when there is no owner.
 * Each CanExecute also needs a tree view from the same parameter, and the info command further
 * needs a selected leaf node.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System.Linq;
    using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

    public abstract class BaseFunctionBlocksDepositary : BaseCommandEx
    {
        /// <summary>
        /// Returns the first FunctionBlocksDepositary in the array. A parameter that is not an
        /// object[], or an array that holds none, yields null, so every caller checks for null.
        /// </summary>
        public static FunctionBlocksDepositary GetOwner(object parameter)
        {
            var list = parameter as object[];
            return list != null ? list.OfType<FunctionBlocksDepositary>().FirstOrDefault() : null;
        }
    }

    public class FindFunctionBlockInTreeIECCommand : BaseFunctionBlocksDepositary
    {
        public override void Execute(object parameter)
        {
            // get owner
            var owner = GetOwner(parameter);

            // check owner
            if (owner == null)
            {
                return;
            }

            // find object
            owner.FindObject();
        }

        public override bool CanExecute(object parameter)
        {
            // get owner
            var owner = GetOwner(parameter);

            // check owner
            if (owner == null)
            {
                return false;
            }

            // check treeview
            var treeView = GetTreeView(parameter);
            // Without a tree view the command is off; with one, it is on only when the tree has at
            // least one root node, so an empty tree disables the find.
            if (treeView == null)
            {
                return false;
            }

            // has blocks
            return treeView.Nodes.Count > 0;
        }
    }

    public class ShowFunctionBlockInfoIECCommand : BaseFunctionBlocksDepositary
    {
        public override void Execute(object parameter)
        {
            // get owner
            var owner = GetOwner(parameter);

            // check owner
            if (owner == null)
            {
                return;
            }

            // show block info
            owner.ShowBlockInfo();
        }

        public override bool CanExecute(object parameter)
        {
            // get owner
            var owner = GetOwner(parameter);

            // check owner
            if (owner == null)
            {
                return false;
            }

            // check treeview
            var treeView = GetTreeView(parameter);
            if (treeView == null || treeView.Nodes.Count == 0)
            {
                return false;
            }

            // check the node
            var node = treeView.SelectedNode;
            // Only a selected leaf qualifies: no selection returns false, and so does a folder
            // node that has, for example, three child blocks.
            if (node == null || node.Nodes.Count > 0)
            {
                return false;
            }

            // yes
            return true;
        }
    }
}
