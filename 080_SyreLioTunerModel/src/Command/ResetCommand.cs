using System;
using System.Windows.Input;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Resets the drive's parameters to their factory defaults (RS); the tool then shows them.
    /// </summary>
    public class ResetCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return DriveCommandUtils.CanSend(parameter);
        }

        public void Execute(object parameter)
        {
            DriveCommandUtils.Send(parameter, "RS");
        }
    }
}
