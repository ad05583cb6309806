/*
 * Wraps several undoable actions into one step, so a single undo or redo replays every contained
 * action with the same parameter.
 */
using System.Collections.Generic;

namespace SyreLio.Core.Base.Undo
{
    public class ChainChangesUndoableAction : IUndoableAction
    {
        private List<IUndoableAction> _actions;
        public ChainChangesUndoableAction(List<IUndoableAction> actions)
        {
            _actions = actions;
        }

        public void Undo(object parameter)
        {
            // Undo walks the list first to last, the same order Redo uses.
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
