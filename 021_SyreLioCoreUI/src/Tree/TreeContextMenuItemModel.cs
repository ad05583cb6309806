using SyreLio.Core.UI.ContextMenus;

namespace SyreLio.Core.UI.Tree
{
    /// <summary>
    /// Context menu entry of a tree. ContextMenuHelper sets its Node to the node the menu is
    /// opened on before the entry's setup command runs; tree-specific entries derive from it and
    /// override ExecuteItemAction to act on that node.
    /// </summary>
    public class TreeContextMenuItemModel : MenuItemModel
    {
        public TreeContextMenuItemModel()
        {
        }
    }
}
