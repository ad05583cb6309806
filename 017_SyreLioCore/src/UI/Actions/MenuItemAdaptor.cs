namespace SyreLio.Core.UI.Actions
{
    using System;
    using SyreLio.Controller.Action;
    using System.Windows.Forms;

    /// <summary>
    /// The menu item adaptor.
    /// </summary>
    public class MenuItemAdaptor : MenuItem
    {
        /// <summary>
        /// The selection provider.
        /// </summary>
        private readonly ISelectionProvider selectionProvider;

        // The action.
        /// <summary>
        /// The action.
        /// </summary>
        private readonly IAction action;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemAdaptor"/> class.
        /// </summary>
        /// <param name="selectionProvider">
        /// The selection provider.
        /// </param>
        /// <param name="action">
        /// The action.
        /// </param>
        public MenuItemAdaptor(ISelectionProvider selectionProvider, IAction action)
            : base(action.Name)
        {
            // The action and selection provider are kept so a click can build a fresh selection
            // later; the menu item text comes from action.Name once, at construction.
            this.action = action;
            this.selectionProvider = selectionProvider;

            // Enabled and Checked are copied once here; later changes to the action's Enabled or
            // Selected are not reflected on this item.
            this.Enabled = action.Enabled;
            this.Checked = action.Selected;

            // The handler stays attached for the item's lifetime; nothing here detaches it.
            this.Click += this.MenuItemClick;
        }

        /// <summary>
        /// Applies the <see cref="IAction"/> action when the menu item is clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs" /> instance containing the event data.
        /// </param>
        public void MenuItemClick(object sender, EventArgs e)
        {
            // The selection is read from the provider at click time, not when the item was built,
            // so the action always sees the object selected at the moment of the click.
            BaseSelection selection = new BaseSelection(this.selectionProvider, this.selectionProvider.SelectedObject);
            this.action.Invoke(selection);
        }

        /// <summary>
        /// Creates a menu item from an action recursively.
        /// </summary>
        /// <param name="selectionProvider">
        /// The selection provider.
        /// </param>
        /// <param name="action">
        /// The action.
        /// </param>
        /// <returns>
        /// The menu item adaptor.
        /// </returns>
        public static MenuItemAdaptor CreateMenuItem(ISelectionProvider selectionProvider, IAction action)
        {
            // Create the menu item
            MenuItemAdaptor menuItem = new MenuItemAdaptor(selectionProvider, action);

            // If it is a composite create the sub-items recursively
            if (action is CompositeAction)
            {
                // Each sub-action is built through CreateMenuItem, so composites nested inside
                // composites become nested submenus to any depth.
                foreach (IAction subAction in ((CompositeAction)action).Actions)
                {
                    System.Windows.Forms.MenuItem compositeMenuItem = CreateMenuItem(selectionProvider, subAction);
                    menuItem.MenuItems.Add(compositeMenuItem);
                }
            }

            // Sub-items carry no group separators, unlike the top level filled by FillContextMenu.
            return menuItem;
        }

        /// <summary>
        /// Fill a provided <see cref="ContextMenu"/> with <see cref="MenuItemAdaptor"/>'s.
        /// </summary>
        /// <param name="actionsMaintainer">
        /// The action Maintainer.
        /// </param>
        /// <param name="menu">
        /// The provided menu.
        /// </param>
        public static void FillContextMenu(ActionsMaintainer actionsMaintainer, ContextMenu menu)
        {
            // Retrieve a set of filtered actions
            IAction[] actions = actionsMaintainer.GetFilteredActions(actionsMaintainer.SelectedObject);

            // The starting value only matters for the first item, which never gets a separator
            // because of the i != 0 check.
            char grpChar = 'A';
            // Clearing first means repeated calls rebuild the menu rather than append to it.
            menu.MenuItems.Clear();
            // Separators only appear where adjacent actions differ in the first character of
            // Group, so the filtered array is expected to arrive grouped; groups "A1", "B", "A2"
            // give three separated runs. An empty Group string makes Group[0] throw.
            for (int i = 0; i < actions.Length; i++)
            {
                // If it is not the first item and the group changes ..
                if (i != 0 && grpChar != actions[i].Group[0])
                {
                    // Add a line row to separate action groups
                    menu.MenuItems.Add("-");
                }

                // Only the first character of Group is compared; "Edit" and "Export" fall in the
                // same group.
                grpChar = actions[i].Group[0];

                // Create a menu item
                var menuItem = CreateMenuItem(actionsMaintainer, actions[i]);

                // Add it to the menu
                menu.MenuItems.Add(menuItem);
            }
        }
    }
}
