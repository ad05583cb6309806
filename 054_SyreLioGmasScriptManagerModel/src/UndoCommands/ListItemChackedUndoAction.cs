using SyreLio.Core.Base.Undo;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// When you trying to marks a flieid that correspondence to FlagEnum-Attribute
    /// </summary>
    public class ListItemChackedUndoAction : IUndoableAction
    {
        /// <summary>
        /// The flag item whose check state was toggled.
        /// </summary>
        public ListItemModel item { get; set; }
        /// <summary>
        /// This method performs the undo operation
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            // Undo and Redo both flip the checked state, so they only stay correct when called
            // alternately. With no item set, both do nothing.
            if (item != null)
                item.SetChecked(!item.IsChecked);
        }

        /// <summary>
        /// This method performs the redo operation
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            if (item != null)
                item.SetChecked(!item.IsChecked);
        }
    }
}
