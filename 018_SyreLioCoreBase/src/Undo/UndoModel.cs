/*
 * Keeps undo and redo history as two stacks of actions, each tagged with a sequence number from an
 * ever-increasing counter. AddUndoCommand pushes a new action and clears the redo stack; Undo and
 * Redo move the top action between the stacks and call its Undo or Redo with the caller's
 * parameter. SetUndoZeroPosition marks the current top of the undo stack, and UndoZeroPosition
 * tells after each change whether the history is back at that mark. CanUndo and CanRedo change
 * notifications are raised only when a stack turns empty or non-empty.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Core.Base.Undo
{
    public class UndoModel : ObservableObject
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UndoModel));
        private Stack<Tuple<int, IUndoableAction>> _undoStack = new Stack<Tuple<int, IUndoableAction>>();
        private Stack<Tuple<int, IUndoableAction>> _redoStack = new Stack<Tuple<int, IUndoableAction>>();
        /// <summary>
        /// Sequence number of the top undo entry when the mark was set, or -1 if the undo stack was
        /// empty then.
        /// </summary>
        private int _zeroPosition = -1;
        /// <summary>
        /// Never reset, not even by ClearUndoStack, so a new entry can never carry the number
        /// stored in an old mark.
        /// </summary>
        private int _counter = 0;

        public bool CanUndo
        {
            get
            {
                return _undoStack.Count != 0;
            }
        }

        public bool CanRedo
        {
            get
            {
                return _redoStack.Count != 0;
            }
        }

        private bool _undoZeroPosition = false;
        public bool UndoZeroPosition
        {
            get
            {
                return _undoZeroPosition;
            }

            set
            {
                if (_undoZeroPosition != value)
                {
                    _undoZeroPosition = value;
                    RaisePropertyChanged("UndoZeroPosition");
                }
            }
        }

        public void AddUndoCommand(IUndoableAction command)
        {
            // True when the stack is empty, meaning the push flips CanUndo to true; the redo flag
            // is true when the Clear below flips CanRedo to false.
            bool prevCanUndo = _undoStack.Count == 0;
            bool prevCanRedo = _redoStack.Count > 0;
            _undoStack.Push(new Tuple<int, IUndoableAction>(_counter++, command));
            _redoStack.Clear();
            UpdateUndoZeroPosition();
            if (prevCanUndo)
                RaisePropertyChanged("CanUndo");
            if (prevCanRedo)
                RaisePropertyChanged("CanRedo");
        }

        public void ClearUndoStack()
        {
            bool prevCanUndo = _undoStack.Count > 0;
            bool prevCanRedo = _redoStack.Count > 0;
            _undoStack.Clear();
            _redoStack.Clear();
            UpdateUndoZeroPosition();
            if (prevCanUndo)
                RaisePropertyChanged("CanUndo");
            if (prevCanRedo)
                RaisePropertyChanged("CanRedo");
        }

        public void Undo(object parameter)
        {
            if (!CanUndo)
            {
                log.Warn("Cannot undo, undo stack is empty");
                return;
            }

            // A count of 1 means this pop empties the undo stack; an empty redo stack means the
            // push makes CanRedo true.
            bool prevCanUndo = _undoStack.Count == 1;
            bool prevCanRedo = _redoStack.Count == 0;
            var command = _undoStack.Pop();
            // The entry moves to the redo stack before its Undo runs, so if Undo throws, the error
            // is logged, the entry stays there and the zero-position update is skipped.
            try
            {
                _redoStack.Push(command);
                command.Item2.Undo(parameter);
                UpdateUndoZeroPosition();
                log.Debug("Performed undo to command " + command.Item2.GetType().Name);
            }
            catch (Exception e)
            {
                log.Error("Exception during undo of command " + command.Item2.GetType().Name, e);
            }
            if (prevCanUndo)
                RaisePropertyChanged("CanUndo");
            if (prevCanRedo)
                RaisePropertyChanged("CanRedo");
        }

        public void Redo(object parameter)
        {
            if (!CanRedo)
            {
                log.Warn("Cannot redo, redo stack is empty");
                return;
            }

            // Mirror of Undo: an empty undo stack means the push makes CanUndo true, and a count
            // of 1 means the pop empties the redo stack.
            bool prevCanUndo = _undoStack.Count == 0;
            bool prevCanRedo = _redoStack.Count == 1;
            var command = _redoStack.Pop();
            try
            {
                _undoStack.Push(command);
                command.Item2.Redo(parameter);
                UpdateUndoZeroPosition();
                log.Debug("Performed redo to command " + command.Item2.GetType().Name);
            }
            catch (Exception e)
            {
                log.Error("Exception during redo of command " + command.Item2.GetType().Name, e);
            }
            if (prevCanUndo)
                RaisePropertyChanged("CanUndo");
            if (prevCanRedo)
                RaisePropertyChanged("CanRedo");
        }

        public void SetUndoZeroPosition()
        {
            if (_undoStack.Count > 0)
                _zeroPosition = _undoStack.First().Item1;
            else
                _zeroPosition = -1;
            UndoZeroPosition = true;
        }

        /// <summary>
        /// Example: mark set with entries 0 and 1 pushed, so the mark is 1; Undo leaves 0 on top,
        /// giving false; Redo restores 1, giving true. Adding entry 2 after that Undo clears the
        /// redo stack, so the mark cannot be reached again.
        /// </summary>
        private void UpdateUndoZeroPosition()
        {
            UndoZeroPosition =
                _undoStack.Count == 0 && _zeroPosition == -1 ||
                (_undoStack.Count > 0 && _zeroPosition == _undoStack.First().Item1);
        }
    }
}
