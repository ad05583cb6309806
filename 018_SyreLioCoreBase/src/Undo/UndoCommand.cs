/*
 * Exposes an UndoModel as an ICommand: Execute asks the model to undo, and CanExecute follows the
 * model's CanUndo. Every property change on the model raises CanExecuteChanged, so bound controls
 * check again whether undo is possible.
 */
using System;

namespace SyreLio.Core.Base.Undo
{
    public class UndoCommand : System.Windows.Input.ICommand
    {
        #region Members
        protected UndoModel _undoModel;
        #endregion Members

        #region Properties
        public UndoModel UndoModel
        {
            get
            {
                return _undoModel;
            }
        }
        #endregion Properties

        #region Constructor
        public UndoCommand(UndoModel undoModel)
        {
            _undoModel = undoModel;
            // The model's event now references this command, so the command stays reachable for as
            // long as the model does.
            _undoModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_undoModel_PropertyChanged);
        }

        void _undoModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Fires for any property name, not only CanUndo; the null check skips raising when
            // there are no listeners.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
        #endregion Constructor

        #region ICommand Members

        public virtual bool CanExecute(object parameter)
        {
            return _undoModel.CanUndo;
        }

        public event EventHandler CanExecuteChanged;

        public virtual void Execute(object parameter)
        {
            // The command parameter is handed to the model unchanged.
            _undoModel.Undo(parameter);
        }

        #endregion
    }
}
