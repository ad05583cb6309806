using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Takes the reference position of the experiment of the error mapping tool passed as the
    /// parameter back: the corrections have no offset.
    /// </summary>
    public class ResetRefPositionCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || toolModel.Model.ExperimentModel == null)
                return;

            toolModel.Model.ExperimentModel.ErrorCorrectionTableParametersFirst.ErrCorrValueOffset = 0;
        }
    }
}
