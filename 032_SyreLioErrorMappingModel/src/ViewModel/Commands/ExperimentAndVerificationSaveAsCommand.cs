using System;
using Microsoft.Win32;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Asks for a file, starting in the error mapping folder of the settings, and saves the
    /// experiment's settings of the error mapping tool passed as the parameter there.
    /// </summary>
    public class ExperimentAndVerificationSaveAsCommand : ICommand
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

            var dialog = new SaveFileDialog();
            dialog.Filter = FileMappingSaveAsCommand.MappingFileFilter;
            dialog.DefaultExt = ".xml";
            dialog.InitialDirectory = FileMappingSaveAsCommand.GetMappingFolder();
            if (!string.IsNullOrEmpty(toolModel.ExperimentFilePath))
            {
                dialog.FileName = System.IO.Path.GetFileName(toolModel.ExperimentFilePath);
            }
            if (dialog.ShowDialog() == true)
            {
                toolModel.SaveExperiment(dialog.FileName);
            }
        }
    }
}
