using SyreLio.View.Model.WorkspaceTree;

namespace SyreLio.View.Model
{
    /// <summary>
    /// Decides whether a context menu item is enabled for the given node.
    /// </summary>
    public interface IEnableFunction
    {
        //----------------------------------------------------------------------
        /// <summary>
        /// Enables / Disables the menu item
        /// </summary>
        /// <param name="nodeModel">WorkspaceTreeNodeModel</param>
        bool EnableMenuItem(WorkspaceTreeNodeViewModel nodeModel);
    }
}
