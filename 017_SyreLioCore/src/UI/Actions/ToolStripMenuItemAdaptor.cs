namespace SyreLio.Core.UI.Actions
{
    using System;
    using SyreLio.Controller.Action;
    using System.Windows.Forms;

    /// <summary>
    /// The menu item adaptor.
    /// </summary>
    public class ToolStripMenuItemAdaptor : ToolStripMenuItem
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
        /// Initializes a new instance of the <see cref="ToolStripMenuItemAdaptor"/> class.
        /// </summary>
        /// <param name="selectionProvider">
        /// The selection provider.
        /// </param>
        /// <param name="action">
        /// The action.
        /// </param>
        public ToolStripMenuItemAdaptor(ISelectionProvider selectionProvider, IAction action)
            : base(action.Name)
        {
            // The action and selection provider are kept so a click can build a fresh selection
            // from the current selected object.
            this.action = action;
            this.selectionProvider = selectionProvider;

            // Image, Enabled and Checked are copied once at construction; later changes to the
            // action do not update the item.
            this.Image = action.Image;
            this.Enabled = action.Enabled;
            this.Checked = action.Selected;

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
            // The selection is read at click time, not when the menu was filled.
            BaseSelection selection = new BaseSelection(this.selectionProvider, this.selectionProvider.SelectedObject);
            this.action.Invoke(selection);
        }

        /// <summary>
        /// The fill context menu strip.
        /// </summary>
        /// <param name="actionsMaintainer">
        /// The actions maintainer.
        /// </param>
        /// <param name="menu">
        /// The menu.
        /// </param>
        public static void FillContextMenuStrip(ActionsMaintainer actionsMaintainer, ContextMenuStrip menu)
        {
            // Clearing first lets the overload below rely on an empty strip, so no separator
            // precedes the first item.
            menu.Items.Clear();
            // 'A' is only a starting value; with an empty strip the first item never gets a
            // separator regardless of it.
            FillContextMenuStrip(actionsMaintainer, menu, 'A', actionsMaintainer.GetFilteredActions(actionsMaintainer.SelectedObject));
        }

        /// <summary>
        /// The fill context menu strip.
        /// </summary>
        /// <param name="actionsMaintainer">
        /// The actions maintainer.
        /// </param>
        /// <param name="menu">
        /// The menu.
        /// </param>
        /// <param name="grpChar">
        /// The group character.
        /// </param>
        /// <param name="actions">
        /// The actions.
        /// </param>
        public static void FillContextMenuStrip(
            ActionsMaintainer actionsMaintainer,
            ContextMenuStrip menu,
            char grpChar,
            IAction[] actions)
        {
            // Items are appended to whatever the strip already holds, so a separator is added
            // before the first action when the strip is not empty and its group differs from
            // grpChar.
            foreach (IAction action in actions)
            {
                // If the menu is not empty and the group changes ..
                if (menu.Items.Count > 0 && grpChar != action.Group[0])
                {
                    // Add a line row to separate action groups
                    menu.Items.Add(new ToolStripSeparator());
                }

                // Only the first character of Group is compared, and an empty Group string throws.
                grpChar = action.Group[0];

                ToolStripMenuItemAdaptor item = new ToolStripMenuItemAdaptor(actionsMaintainer, action);

                // Add it to the menu
                menu.Items.Add(item);

                // Only one level of sub-actions is expanded here; a composite nested inside a
                // composite becomes a plain item without its own drop-down.
                CompositeAction composite = action as CompositeAction;
                if (composite != null)
                {
                    if (composite.Actions != null && composite.Actions.Length > 0)
                    {
                        // Seeding with the first sub-action's group keeps a separator from being
                        // the first drop-down entry.
                        grpChar = composite.Actions[0].Group[0];

                        foreach (IAction compAction in composite.Actions)
                        {
                            if (grpChar != compAction.Group[0])
                            {
                                item.DropDownItems.Add(new ToolStripSeparator());
                            }

                            grpChar = compAction.Group[0];

                            var subItem = new ToolStripMenuItemAdaptor(actionsMaintainer, compAction);
                            item.DropDownItems.Add(subItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The context menu width.
        /// </summary>
        /// <param name="menu">
        /// The menu.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public static int ContextMenuWidth(ContextMenuStrip menu)
        {
            // A null or empty menu yields 0; the result is the widest top-level item, not
            // including drop-down items.
            int maxWidth = 0;
            if (menu != null && menu.Items.Count > 0)
            {
                foreach (ToolStripItem toolStripItem in menu.Items)
                {
                    if (toolStripItem.Width > maxWidth)
                    {
                        maxWidth = toolStripItem.Width;
                    }
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// The context menu height.
        /// </summary>
        /// <param name="menu">
        /// The menu.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public static int ContextMenuHeight(ContextMenuStrip menu)
        {
            // Heights of top-level items, separators included, are summed; a null or empty menu
            // yields 0.
            int height = 0;
            if (menu != null && menu.Items.Count > 0)
            {
                foreach (ToolStripItem toolStripItem in menu.Items)
                {
                    height += toolStripItem.Height;
                }
            }

            return height;
        }
    }
}
