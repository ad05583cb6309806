using System;
using System.Windows.Input;
using Microsoft.Win32;
using SyreLio.Core.Model;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Asks for a mapping file, starting in the error mapping folder of the settings, and opens
    /// it in the error mapping tool passed as the parameter.
    /// </summary>
    public class FileMappingOpenCommand : ICommand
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

            var dialog = new OpenFileDialog();
            dialog.Filter = FileMappingSaveAsCommand.MappingFileFilter;
            dialog.InitialDirectory = FileMappingSaveAsCommand.GetMappingFolder();
            if (dialog.ShowDialog() == true)
            {
                toolModel.OpenMapping(dialog.FileName);
            }
        }
    }
}
