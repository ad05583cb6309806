/*
 * Lists the three kinds of entry a context menu item can take.
 */
namespace SyreLio.Core.UI.ContextMenus
{
    public enum MenuItemType
    {
        Text,
        Seperator,
        Checkeable
    }
}
