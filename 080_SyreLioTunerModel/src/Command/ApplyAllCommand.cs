using System;
using System.Windows.Input;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Writes the changed parameters of every page of the tool to its drive.
    /// </summary>
    public class ApplyAllCommand : ICommand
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

            toolModel.ApplyAll();
        }
    }
}
