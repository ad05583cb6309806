namespace SyreLio.Core.UI.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SyreLio.Controller.Action;

    /// <summary>
    /// Keeps the actions offered for a selection and the currently selected object. The menu
    /// adaptors read the actions that accept the selection, grouped by their Group.
    /// </summary>
    public class ActionsMaintainer : ISelectionProvider
    {
        /// <summary>
        /// The registered actions.
        /// </summary>
        private readonly List<IAction> actions = new List<IAction>();

        /// <summary>
        /// Gets or sets the selected object.
        /// </summary>
        public object SelectedObject { get; set; }

        /// <summary>
        /// Registers an action; the same instance is kept once.
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        public void AddAction(IAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (!this.actions.Contains(action))
            {
                this.actions.Add(action);
            }
        }

        /// <summary>
        /// Gets the actions that accept the given selected object, ordered by their group (stable
        /// for equal groups), so the menus can separate the groups.
        /// </summary>
        /// <param name="selectedObject">
        /// The selected object.
        /// </param>
        /// <returns>
        /// The accepted actions.
        /// </returns>
        public IAction[] GetFilteredActions(object selectedObject)
        {
            var selection = new BaseSelection(this, selectedObject);
            return this.actions.Where(a => a.Accept(selection))
                .OrderBy(a => a, Comparer<IAction>.Create((x, y) => x.CompareTo(y)))
                .ToArray();
        }
    }
}
