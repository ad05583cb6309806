using System.Collections.Generic;
using SyreLio.Core.UI.Tree;

namespace SyreLio.Core.UI.ContextMenus
{
    /// <summary>
    /// Builds the context menu of a tree node from the tree's menu items.
    /// </summary>
    public static class ContextMenuHelper
    {
        /// <summary>
        /// Points every item at the node, lets its setup command update it (visibility, text,
        /// enabled state), and gives the node the items left visible, in their order.
        /// </summary>
        public static void SetupContextMenuStrip(List<MenuItemModel> menuItems, TreeNodeModel node)
        {
            if (node == null)
            {
                return;
            }

            BetterObservableCollectionUI<MenuItemModel> visibleItems = new BetterObservableCollectionUI<MenuItemModel>();
            if (menuItems != null)
            {
                foreach (MenuItemModel item in menuItems)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    item.Node = node;
                    item.GetAsMenuItem();
                    if (item.ShowItem)
                    {
                        visibleItems.Add(item);
                    }
                }
            }

            node.ContextMenuList = visibleItems;
        }
    }
}
