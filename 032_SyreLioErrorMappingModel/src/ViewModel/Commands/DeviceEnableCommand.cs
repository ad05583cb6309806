using System;
using DraleLix.GMAS.MMCLibDotNET;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Enables the tables of the error mapping tool passed as the parameter on its connected
    /// target: the drive's table, or every table the controller has loaded.
    /// </summary>
    public class DeviceEnableCommand : ICommand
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
                ErrorMappingDevice.SetEnable(toolModel, null, true);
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
