using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Stops the experiment or verification running in the error mapping tool passed as the
    /// parameter: the axes stop and the points not reached keep their values.
    /// </summary>
    public class ExperimentStopCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || toolModel.RunTimeModel == null || !toolModel.RunTimeModel.IsThreadRunning)
                return;

            toolModel.RunTimeModel.IsStopping = true;
        }
    }
}
