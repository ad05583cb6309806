/*
 * Hands a device error message, passed as the command parameter, to the shared error dispatching
 * service for display.
 */
using System;
using System.Windows.Input;
using SyreLio.ErrorProcessing;

namespace SyreLio.UploadsAndDownloads.ViewModel.Commands
{
    public class ErrorDispatchingCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            DeviceErrorMessage message = parameter as DeviceErrorMessage;

            // Null or non-error parameters are ignored, since CanExecute always reports true.
            if (message == null)
            {
                return;
            }

            ErrorDispatchingService.Instance.ShowErrorMessage(message);
        }
    }
}
