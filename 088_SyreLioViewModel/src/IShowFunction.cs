/*
 * Contract deciding, per workspace tree node, whether a menu item is shown.
 */
using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model
{
    public interface IShowFunction
    {
        bool ShowMenuItem(WorkspaceTreeNodeViewModel nodeModel);
    }
}
