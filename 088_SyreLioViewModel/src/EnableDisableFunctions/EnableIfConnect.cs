/*
 * Decides whether a workspace tree menu item is enabled: only when the node has a target and that
 * target is connected.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfConnect:IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
           
            if (nodeModel.Target != null && nodeModel.Target.Connected)
            {
                return true;
            }
            return false;
        }
    }
}
