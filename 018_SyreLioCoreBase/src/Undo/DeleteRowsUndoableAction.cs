/*
 * Undoes a row deletion by running AddRowsUndoableAction in reverse: Undo reinserts the deleted
 * rows by their captured indexes and Redo removes them again.
 */
using System.Collections.Generic;

namespace SyreLio.Core.Base.Undo
{
    using SyreLio.Core.Base.Elements;

    public class DeleteRowsUndoableAction : IUndoableAction
    {
        private AddRowsUndoableAction _addAction;
        public DeleteRowsUndoableAction(IEnumerable<ITableRow> deletedItems)
        {
            _addAction = new AddRowsUndoableAction(deletedItems);
        }

        public void Undo(object parameter)
        {
            _addAction.Redo(parameter);
        }

        public void Redo(object parameter)
        {
            _addAction.Undo(parameter);
        }
    }
}
