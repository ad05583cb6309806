/*
 * Command that can always execute and, when run, invokes its assigned action without arguments;
 * the parameter is ignored, and Execute does nothing when no Action is set.
 */
namespace SyreLio.Workspace.Command
{
    using Controller.Action;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Create new workspace command
    /// </summary>
    public class NewWorkspaceCommand : ICommand
    {
        public static string NewWorkspaceId = "NewWorkspaceCommand";

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        public void Execute(object parameter)
        {
            if (Action != null)
            {
                Action.Execute();
            }

        }

        #region Properties

        public IActionBase Action { get; set; }
        #endregion Properties
    }
}
