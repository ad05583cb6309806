/*
 * Enables a menu item only for tree nodes of type GMAS, judged by the node's type rather than its
 * target.
 */
using SyreLio.View.Model.WorkspaceTree;
using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfTargetIsGMAS:IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            if (nodeModel.NodeType == TreeNodeType.GMAS)
            {
                return true;
            }
            return false;
        }
    }
}
