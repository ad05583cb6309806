using System;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Command.ModbusConfiguration
{
    /// <summary>
    /// Brings the model's server flag in line with the field-bus server's actual running state.
    /// </summary>
    public class ChangeServerActivation : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">parameter Operator</param>
        /// <returns>boolean value - true the command can be executed.otherwise false-the command can’t be executed</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// event occurred after command executes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Change the activation switch.
        /// </summary>
        /// <param name="parameter">parameter Argument</param>
        public void Execute(object parameter)
        {
            var vm = parameter as ModbusConfigurationToolModel;
            // Without a host communication object the state cannot be queried, so the flag is left
            // as it is.
            if (vm != null && vm.SelectedGmas.HostComm != null)
            {
                var isServerRunning = vm.SelectedGmas.HostComm.GMASModbusServerIsRunning();
                // Nothing changes when the states already match or the tool is closing. This keeps
                // the warning to one per change of state.
                if (vm.IsServerActive != isServerRunning && !vm.RequestClose)
                {
                    vm.IsServerActive = isServerRunning;
                    if (!isServerRunning)
                    {
                        // Only a change to not running raises the connection-lost warning; a start
                        // just updates the flag.
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WarningControlView, false, "ConnectionLost");
                    }
                }
            }
        }

        #endregion
    }
}
