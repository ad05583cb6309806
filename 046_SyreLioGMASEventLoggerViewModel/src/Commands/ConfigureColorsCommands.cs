/*
 * Command that, when given a MaestroEventLoggerToolModel, asks it to open the color configuration
 * dialog by raising its dialog event; any other parameter, null included, makes it do nothing. It
 * is always executable.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.GMASEventLogger.ViewModel.Commands
{
    public class ConfigureColorsCommands : ICommand
    {
        private MaestroEventLoggerToolModel _toolModel;

        #region ICommand implement

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _toolModel = parameter as MaestroEventLoggerToolModel;
            if (_toolModel == null)
            {
                return;
            }

            // Open configure colors view
            _toolModel.InvokeConfigureColorsDialogEvent(new EventArgs());
        }

        #endregion
    }
}
