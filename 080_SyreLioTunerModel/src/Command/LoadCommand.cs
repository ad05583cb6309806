using System;
using System.Windows.Input;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Loads the parameters saved in the drive's flash (LD); the tool then shows them.
    /// </summary>
    public class LoadCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return DriveCommandUtils.CanSend(parameter);
        }

        public void Execute(object parameter)
        {
            DriveCommandUtils.Send(parameter, "LD");
        }
    }
}
