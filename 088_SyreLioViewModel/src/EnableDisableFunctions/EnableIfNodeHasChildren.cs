/*
 * Enables a menu item only when the tree node has at least one child.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfNodeHasChildren:IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            return (nodeModel.Children.Count > 0);
        }
    }
}
