using System;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Saves the experiment's settings of the error mapping tool passed as the parameter to their
    /// file; settings that have no file yet are saved as with Save As.
    /// </summary>
    public class ExperimentAndVerificationSaveCommand : ICommand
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

            if (string.IsNullOrEmpty(toolModel.ExperimentFilePath))
            {
                new ExperimentAndVerificationSaveAsCommand().Execute(toolModel);
            }
            else
            {
                toolModel.SaveExperiment(toolModel.ExperimentFilePath);
            }
        }
    }
}
