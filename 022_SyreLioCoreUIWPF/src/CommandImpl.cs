using System;
using System.Windows.Input;
using SyreLio.Core.Base.Threading;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Base for the program's commands: derived commands override Execute and CanExecute, and
    /// call RaiseCanExecute when what CanExecute reads has changed. Besides its own listeners,
    /// CanExecuteChanged reaches the WPF command manager's requery, so bound controls update.
    /// </summary>
    public class CommandImpl : ICommand, IRaiseCanExecute
    {
        private EventHandler _canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }

        /// <summary>
        /// Raises CanExecuteChanged on the UI thread.
        /// </summary>
        public void RaiseCanExecute()
        {
            DispatchService.Invoke(() =>
            {
                var handler = _canExecuteChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            });
        }
    }
}
