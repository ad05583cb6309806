using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Starts a new, empty mapping in the error mapping tool passed as the parameter.
    /// </summary>
    public class ErrorMappingNewFileCommand : ICommand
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

            toolModel.NewMapping();
        }
    }
}
