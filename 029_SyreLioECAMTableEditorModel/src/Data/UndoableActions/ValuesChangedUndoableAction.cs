using System.Collections.Generic;
using SyreLio.Core.Base.Undo;

namespace SyreLio.ECAMTableEditor.Model.Data.UndoableActions
{
    /// <summary>
    /// Several steps undone and redone as one: undo runs them from the last to the first, redo in
    /// the order they were added.
    /// </summary>
    public class ValuesChangedUndoableAction : IUndoableAction
    {
        private readonly List<IUndoableAction> _actions = new List<IUndoableAction>();

        public void Add(IUndoableAction action)
        {
            if (action != null)
                _actions.Add(action);
        }

        public bool IsActionsDataEmpty()
        {
            return _actions.Count == 0;
        }

        public void Undo(object parameter)
        {
            for (int i = _actions.Count - 1; i >= 0; i--)
                _actions[i].Undo(parameter);
        }

        public void Redo(object parameter)
        {
            foreach (var action in _actions)
                action.Redo(parameter);
        }
    }
}
