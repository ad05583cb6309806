using System;
using System.Windows.Input;
using SyreLio.ErrorMapping.Model;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Starts the experiment (on the experiment tab) or the verification (on the verification
    /// tab) of the table edited in the error mapping tool passed as the parameter, on its
    /// connected target; while one runs paused, it continues it. ErrorMappingExperiment tells
    /// what is measured.
    /// </summary>
    public class ExperimentVerificationStartCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || !ErrorMappingDevice.IsConnected(toolModel) || toolModel.Model.ExperimentModel == null)
                return;

            if (toolModel.RunTimeModel != null && toolModel.RunTimeModel.IsThreadRunning)
            {
                ErrorMappingExperiment.Pause(toolModel, false);
            }
            else
            {
                ErrorMappingExperiment.Start(toolModel, toolModel.SelectedTabUI != TabEnum.ExperimentTab);
            }
        }
    }
}
