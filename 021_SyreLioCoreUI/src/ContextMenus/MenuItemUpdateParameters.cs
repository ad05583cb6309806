namespace SyreLio.Core.UI.ContextMenus
{
    /// <summary>
    /// Argument of a MenuItemUpdateCommand: the menu item to update and the objects it is shown
    /// for (for a tree node menu, Parameters[0] is the node).
    /// </summary>
    public class MenuItemUpdateParameters
    {
        public MenuItemUpdateParameters(MenuItemModel item)
            : this(item, null)
        {
        }

        public MenuItemUpdateParameters(MenuItemModel item, object[] parameters)
        {
            Item = item;
            Parameters = parameters;
        }

        public MenuItemModel Item { get; private set; }

        public object[] Parameters { get; private set; }
    }
}
