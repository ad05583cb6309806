using SyreLio.Core.Base.Undo;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// The value of fields that corresponds to Enum was changed
    /// </summary>
    public class ListItemValueChangedUndoAction : IUndoableAction
    {
        public int Index { get; set; }

        public ListItemModel OldListItemModel { get; set; }

        public ListItemModel RedoListItemModel { get; set; }

        public Array Value { get; set; }

        /// <summary>
        /// This method performs the undo operation
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            // Undo puts OldListItemModel back and keeps the replaced item for Redo, and Redo does
            // the reverse. Both need the slot to hold a ListItemModel and OldListItemModel to be
            // set, or nothing happens.
            ListItemModel item = Value.GetValue(Index) as ListItemModel;

            if (item != null && OldListItemModel != null)
            {
                Value.SetValue(OldListItemModel, Index);
                RedoListItemModel = item;
            }
        }

        /// <summary>
        /// This method performs the redo operation
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            ListItemModel item = Value.GetValue(Index) as ListItemModel;

            if (item != null && OldListItemModel != null)
            {
                Value.SetValue(RedoListItemModel, Index);
                OldListItemModel = item;
            }
        }

        /// <summary>
        /// Call with the item that was in the slot before the change. The array is kept by
        /// reference and edited in place.
        /// </summary>
        public void AddListItem(int index, ListItemModel oldListItemModel, Array value)
        {
            Index = index;
            OldListItemModel = oldListItemModel;
            Value = value;
        }
    }
}
