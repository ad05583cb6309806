/*
 * Bundles several row edits into one undo step, forwarding each Undo or Redo, with its parameter,
 * to every row action.
 */
using System.Collections.Generic;

namespace SyreLio.Core.Base.Undo
{
    public class EditMultiRowsUndoableAction : IUndoableAction
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list change what
        /// this step replays.
        /// </summary>
        private List<EditRowUndoableAction> _actions;
        public EditMultiRowsUndoableAction(List<EditRowUndoableAction> actions)
        {
            _actions = actions;
        }

        public void Undo(object parameter)
        {
            // Rows are undone in list order, the same order Redo uses.
            foreach (var action in _actions)
            {
                action.Undo(parameter);
            }
        }

        public void Redo(object parameter)
        {
            foreach (var action in _actions)
            {
                action.Redo(parameter);
            }
        }
    }
}
