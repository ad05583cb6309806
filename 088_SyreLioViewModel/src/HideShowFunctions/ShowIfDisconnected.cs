/*
 * Shows the menu item only for a node that has a target which is currently disconnected.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.HideShowFunctions
{
    public class ShowIfDisconnected : IShowFunction
    {
        public bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            if (nodeModel.Target != null && !nodeModel.Target.Connected) return true;
            else return false;
        }
    }
}
