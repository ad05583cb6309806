using System;
using Microsoft.Win32;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Asks for an experiment file, starting in the error mapping folder of the settings, and
    /// loads the experiment's settings from it into the error mapping tool passed as the
    /// parameter.
    /// </summary>
    public class ExperimentAndVerificationLoadCommand : ICommand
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
                toolModel.OpenExperiment(dialog.FileName);
            }
        }
    }
}
