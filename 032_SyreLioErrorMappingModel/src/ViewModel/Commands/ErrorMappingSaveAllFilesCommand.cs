using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Saves every unsaved file of the error mapping tool passed as the parameter, as the program
    /// does for each tool the user chose to save when it closes. The tool keeps one file, the
    /// mapping with all its tables.
    /// </summary>
    public class ErrorMappingSaveAllFilesCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || !toolModel.IsChanged)
                return;

            new FileMappingSaveCommand().Execute(toolModel);
        }
    }
}
