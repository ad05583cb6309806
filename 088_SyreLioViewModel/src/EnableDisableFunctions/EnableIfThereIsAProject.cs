/*
 * Keeps the menu item disabled for every node, whatever its state or type.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfThereIsAProject: IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            return false;
        }
    }
}
