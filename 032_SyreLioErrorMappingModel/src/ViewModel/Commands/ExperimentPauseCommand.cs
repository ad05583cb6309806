using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Pauses the experiment or verification running in the error mapping tool passed as the
    /// parameter; it waits before its next point until it is continued or stopped.
    /// </summary>
    public class ExperimentPauseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null)
                return;

            ErrorMappingExperiment.Pause(toolModel, true);
        }
    }
}
