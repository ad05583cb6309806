/*
 * Enables a menu item only for a node whose target exists and is not connected.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfDisconnect: IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            
            // A node without a target yields false, the same as a connected one.
            if (nodeModel.Target != null && nodeModel.Target.Connected == false)
            {
               
                return true;
            }
            return false;
        }
    }
}
