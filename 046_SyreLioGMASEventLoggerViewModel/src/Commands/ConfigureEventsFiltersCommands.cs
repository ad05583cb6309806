/*
 * Command that, when given a MaestroEventLoggerToolModel, asks it to open the event filter
 * configuration dialog by raising its dialog event; any other parameter, null included, makes it
 * do nothing. It is always executable.
 */
using System;
using System.Windows.Input;

namespace SyreLio.GMASEventLogger.ViewModel.Commands
{
    public class ConfigureEventsFiltersCommands : ICommand
    {
        private MaestroEventLoggerToolModel _toolModel;

        #region ICommand implement

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _toolModel = parameter as MaestroEventLoggerToolModel;
            if (_toolModel == null)
            {
                return;
            }

            // Open configure event filters view
            _toolModel.InvokeConfigureEventFiltersDialogEvent(new EventArgs());
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
