/*
 * Two WPF commands forward an action to a SmartTerminalToolModel passed as the command parameter.
 * One calls InvokeEditCustomCommandsEvent on the model and the other calls LoadCommandsFromFile.
 * Both report that they can always execute. Each keeps its own handler list so callers can fire
 * CanExecuteChanged through RaiseCanExecute.
 */
namespace SyreLio.Tools.Command.Drive
{
    using System;
    using System.Windows.Input;
    using SyreLio.Core.UI.WPF;
    using SyreLio.Tools.Model;

    public class TerminalEditCustomCommandsCommand : ICommand, IRaiseCanExecute
    {
        /// <summary>
        /// Backing delegate for CanExecuteChanged, which RaiseCanExecute invokes directly.
        /// </summary>
        private EventHandler _commandCanExecute;

        public bool CanExecute(object parameter)
        {
            // Check command can or cannot execute
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { _commandCanExecute += value; }
            remove { _commandCanExecute -= value; }
        }

        public void Execute(object parameter)
        {
            // A null parameter, or one of any other type, makes Execute do nothing.
            var model = parameter as SmartTerminalToolModel;
            if (model != null)
            {
                model.InvokeEditCustomCommandsEvent();
            }
        }

        public void RaiseCanExecute()
        {
            // Indicate that the command state has changed by firing the CanExecuteChanged Event
            if (_commandCanExecute != null)
            {
                _commandCanExecute(this, EventArgs.Empty);
            }
        }
    }

    public class TerminalLoadCommandsFromFileCommand : ICommand, IRaiseCanExecute
    {
        /// <summary>
        /// This list is separate from the other command's, so raising one command does not notify
        /// the other's subscribers.
        /// </summary>
        private EventHandler _commandCanExecute;

        public bool CanExecute(object parameter)
        {
            // Check command can or cannot execute
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { _commandCanExecute += value; }
            remove { _commandCanExecute -= value; }
        }

        public void Execute(object parameter)
        {
            var model = parameter as SmartTerminalToolModel;
            if (model != null)
            {
                model.LoadCommandsFromFile();
            }
        }

        public void RaiseCanExecute()
        {
            // Indicate that the command state has changed by firing the CanExecuteChanged Event
            if (_commandCanExecute != null)
            {
                _commandCanExecute(this, EventArgs.Empty);
            }
        }
    }
}
