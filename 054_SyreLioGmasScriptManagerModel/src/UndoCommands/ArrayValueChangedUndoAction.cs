using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using System;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// The array list value was changed
    /// </summary>
    public class ArrayValueChangedUndoAction : IUndoableAction
    {
        int _index;
        Array _array;
        object _oldValue;
        object _newValue;

        /// <summary>
        /// The array list value was changed
        /// </summary>
        /// <param name="array">the array</param>
        /// <param name="index">The position in the array</param>
        /// <param name="oldValue">the old value</param>
        public ArrayValueChangedUndoAction(Array array, int index, object oldValue)
        {
            _array = array;
            _index = index;
            _oldValue = oldValue;
        }

        #region IUndoableAction Members

        /// <summary>
        /// This method performs the undo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Undo(object parameter)
        {
            // The new value is read at undo time, so Redo only has a value to apply after an Undo.
            _newValue = _array.GetValue(_index);
            // The old value is converted to the runtime type of the current element so SetValue
            // accepts it. For example, a boxed int 5 going into a double slot becomes 5.0. A null
            // current element throws here.
            _array.SetValue(Convert.ChangeType(_oldValue, _newValue.GetType()), _index);
        }

        /// <summary>
        /// This method performs the redo operation.
        /// </summary>
        /// <param name="parameter">Optional parameter.</param>
        public void Redo(object parameter)
        {
            // Saves the current value so the next Undo restores it.
            _oldValue = _array.GetValue(_index);
            _array.SetValue(_newValue, _index);
        }

        #endregion
    }
}
