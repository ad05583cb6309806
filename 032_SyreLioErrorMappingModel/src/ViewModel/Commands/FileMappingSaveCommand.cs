using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Saves the mapping of the error mapping tool passed as the parameter to its file; a mapping
    /// that has no file yet is saved as with Save As.
    /// </summary>
    public class FileMappingSaveCommand : ICommand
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

            if (string.IsNullOrEmpty(toolModel.MappingFilePath))
            {
                toolModel.FileMapSaveAsCommand.Execute(toolModel);
            }
            else
            {
                toolModel.SaveMapping(toolModel.MappingFilePath);
            }
        }
    }
}
