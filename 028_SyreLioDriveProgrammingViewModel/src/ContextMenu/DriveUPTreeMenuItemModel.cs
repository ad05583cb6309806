using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model;

namespace SyreLio.DriveProgramming.ViewModel.ContextMenu
{
    /// <summary>
    /// Menu item whose visibility also depends on the node types it lists; a null list means every
    /// node type.
    /// </summary>
    public class DriveUPTreeMenuItemModel : TreeContextMenuItemModel
    {
        private TreeNodeType[] _relevantNodeTypes = null;

        /// <summary>
        /// Specifies which node types open the menu item
        /// Used also to set menu as visible
        /// </summary>
        public TreeNodeType[] RelevantNodeTypes
        {
            get { return _relevantNodeTypes; }
            set { _relevantNodeTypes = value; }
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        protected override void ExecuteItemAction()
        {
            // Without a command, or on a node of another type, clicking does nothing.
            if(Command != null)
            {
                DriveUPTreeNodeModel treeNode = Node as DriveUPTreeNodeModel;
                if (treeNode != null && treeNode.TreeModel.ToolModel != null)
                {
                    // Selection Hard Status set
                    TreeSelectionResults results = new TreeSelectionResults();
                    results.NodeModel = treeNode;
                    treeNode.TreeModel.ToolModel.RightClickSelectionResults = results;

                    Command.Execute(treeNode.TreeModel.ToolModel);

                    treeNode.TreeModel.ToolModel.RightClickSelectionResults = null;
                }
            }
        }
    }
}
