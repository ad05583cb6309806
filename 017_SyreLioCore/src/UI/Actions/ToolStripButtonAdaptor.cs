namespace SyreLio.Core.UI.Actions
{
    using System;
    using SyreLio.Controller.Action;
    using System.Windows.Forms;

    /// <summary>
    /// The tool strip button adaptor.
    /// </summary>
    public class ToolStripButtonAdaptor : ToolStripButton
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
        /// Initializes a new instance of the <see cref="ToolStripButtonAdaptor"/> class.
        /// </summary>
        /// <param name="selectionProvider">
        /// The selection provider.
        /// </param>
        /// <param name="action">
        /// The action.
        /// </param>
        public ToolStripButtonAdaptor(ISelectionProvider selectionProvider, IAction action)
            : base(action.Name)
        {
            // The action and selection provider are kept so a click can build a fresh selection
            // from the current selected object.
            this.action = action;
            this.selectionProvider = selectionProvider;

            // Image, Enabled and Checked are copied once at construction; later changes to the
            // action do not update the button.
            this.Image = action.Image;
            this.Enabled = action.Enabled;
            this.Checked = action.Selected;

            this.Click += this.MenuItemClick;
        }

        /// <summary>
        /// Applies the <see cref="IAction"/> action when the button is clicked.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs" /> instance containing the event data.
        /// </param>
        public void MenuItemClick(object sender, EventArgs e)
        {
            // The selection is read at click time, so the action runs on whatever is selected when
            // the button is pressed.
            BaseSelection selection = new BaseSelection(this.selectionProvider, this.selectionProvider.SelectedObject);
            this.action.Invoke(selection);
        }
    }
}
