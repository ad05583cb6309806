using System.Collections.Generic;

namespace SyreLio.Core.UI.ContextMenus
{
    /// <summary>
    /// The menu items of one tree's context menu, as a toolset or tool model holds them (one list
    /// per tree).
    /// </summary>
    public class ContextMenusListModel
    {
        public ContextMenusListModel()
        {
            Items = new List<MenuItemModel>();
        }

        public List<MenuItemModel> Items { get; set; }
    }
}
