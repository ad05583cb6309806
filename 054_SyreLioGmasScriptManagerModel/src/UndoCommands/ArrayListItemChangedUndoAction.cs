/*
 * Reverts and reapplies an edit to one ListItemModel element of an array held by a property item.
 * The constructor captures the element's prior value and display name. Undo saves the current pair
 * before writing the prior one, and Redo does the mirror swap, so each call inverts the one before
 * it. Both wrap their writes in the property item's UndoRedoMode.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// The value of the array list item was changed
    /// </summary>
    public class ArrayListItemChangedUndoAction : IUndoableAction 
    {
        int _index;
        object _oldValue;
        string _oldDisplayName;
        object _newValue;
        string _newDisplayName;
        Array _array;
        IPropItem _propItem;

        public ArrayListItemChangedUndoAction(IPropItem propItem, Array array, int index, object oldValue, string oldDisplayName)
        {
            _propItem = propItem;
            _array = array;
            _index = index;
            _oldValue = oldValue;
            _oldDisplayName = oldDisplayName;
        }

        #region IUndoableAction Members

        /// <summary>
        /// This method performs the undo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            _propItem.UndoRedoMode = true;

            // Elements that are not ListItemModel are skipped, and only the mode flag toggles.
            var item = _array.GetValue(_index) as ListItemModel;
            if (item != null)
            {
                _newValue = item.Value;
                _newDisplayName = item.DisplayName;
                item.Value = _oldValue;
                item.DisplayName = _oldDisplayName;
            }

            _propItem.UndoRedoMode = false;
        }

        /// <summary>
        /// This method performs the redo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            // The new pair is filled only by Undo, so Redo expects an Undo to have run first; it
            // then stores the current pair as the old one for the next Undo.
            var item = _array.GetValue(_index) as ListItemModel;
            _propItem.UndoRedoMode = true;
            if (item != null)
            {
                _oldValue = item.Value;
                _oldDisplayName = item.DisplayName;
                item.Value = _newValue;
                item.DisplayName = _newDisplayName;
            }
            _propItem.UndoRedoMode = false;
        }

        #endregion
    }
}
