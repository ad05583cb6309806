/*
 * Enables a menu item when the node's target names a parent GMAS that is found among the workspace
 * targets and is not connected.
 */
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.EnableDisableFunctions
{
    public class EnableIfGMASDisconnected:IEnableFunction
    {
        public bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            string parentGmasName = nodeModel.Target.ParentGMASName;
            if (string.IsNullOrEmpty(parentGmasName))
            {
                return false;
            }
            // A name the workspace does not know disables the item rather than counting as
            // disconnected.
            TargetModel gmas = MainModel.Instance.Workspace.Targets.GetTarget(parentGmasName);
            if (gmas == null)
            {
                return false;
            }
            return !gmas.Connected;
        }        
    }
}
