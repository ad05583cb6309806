using System;
using System.Windows.Input;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Command.Drive.StatusMonitor
{
    /// <summary>
    /// Pins or unpins the status monitor row passed in. A pinned row keeps its target when the
    /// tool's selected target changes.
    /// </summary>
    public class ChangePinnedStateCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var row = parameter as StatusMonitorGridRow;
            if (row != null)
            {
                row.Pinned = !row.Pinned;
            }
        }
    }
}
