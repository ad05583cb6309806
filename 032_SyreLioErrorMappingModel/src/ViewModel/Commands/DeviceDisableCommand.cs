using System;
using DraleLix.GMAS.MMCLibDotNET;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Disables the tables of the error mapping tool passed as the parameter on its connected
    /// target: the drive's table, or every controller table.
    /// </summary>
    public class DeviceDisableCommand : ICommand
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
                ErrorMappingDevice.SetEnable(toolModel, null, false);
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
