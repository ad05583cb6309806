using System;
using DraleLix.GMAS.MMCLibDotNET;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Sets the reference position of the experiment of the error mapping tool passed as the
    /// parameter where the axis stands: the error read there becomes the offset of the
    /// corrections, so the correction there is 0.
    /// </summary>
    public class SetRefPositionCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || !ErrorMappingDevice.IsConnected(toolModel) || toolModel.Model.ExperimentModel == null
                || toolModel.RunTimeModel.IsThreadRunning)
                return;

            try
            {
                toolModel.Model.ExperimentModel.ErrorCorrectionTableParametersFirst.ErrCorrValueOffset = ErrorMappingExperiment.ReadError(toolModel);
            }
            catch (ErrorMappingException ex)
            {
                ErrorMappingDevice.ShowError(ex, toolModel.SelectedTarget);
            }
            catch (MMCException ex)
            {
                ErrorMappingDevice.ShowError(ex, toolModel.SelectedTarget);
            }
        }
    }
}
