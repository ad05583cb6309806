/*
 * Enables the menu item for every node, whatever its state or type.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfNotActiveProject: IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            return true;
        }
    }
}
