using System;
using System.Windows.Input;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Reads the mapping the connected target of the error mapping tool passed as the parameter
    /// holds (ErrorMappingDevice tells how). With IsRevert the tool shows the target's mapping
    /// in place of the edited one, in the same file; without, its tables only learn whether they
    /// are enabled. IsRevert holds for one execution.
    /// </summary>
    public class DeviceUploadCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool IsRevert { get; set; }

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            bool revert = IsRevert;
            IsRevert = false;
            if (toolModel == null || !ErrorMappingDevice.IsConnected(toolModel))
                return;

            try
            {
                IDeviceErrorMappingEditingModel device = ErrorMappingDevice.Upload(toolModel, revert);
                if (device != null)
                {
                    toolModel.ShowDevice(device, toolModel.MappingFilePath);
                }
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
