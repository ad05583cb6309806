using System;
using System.Windows.Input;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Drops the changed parameters of the tool's current page and shows the drive's values again.
    /// </summary>
    public class RevertCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ParametersToolModelWithPages;
        }

        public void Execute(object parameter)
        {
            ParametersToolModelWithPages toolModel = parameter as ParametersToolModelWithPages;
            if (toolModel == null)
                return;

            toolModel.Revert();
        }
    }
}
