using System;
using DraleLix.GMAS.MMCLibDotNET;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Writes the mapping of the error mapping tool passed as the parameter to its connected
    /// target (ErrorMappingDevice tells how).
    /// </summary>
    public class DeviceDownloadCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || !ErrorMappingDevice.IsConnected(toolModel))
                return;

            try
            {
                ErrorMappingDevice.Download(toolModel);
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
