/*
 * Menu item filter that shows the item only when the node's target reports it is a CAN Maestro.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model.HideShowFunctions
{
    public class ShowIfCANGMAS : IShowFunction
    {
        public bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel)
        {
            return nodeModel.Target.IsCanMaestro();
        }
    }
}
