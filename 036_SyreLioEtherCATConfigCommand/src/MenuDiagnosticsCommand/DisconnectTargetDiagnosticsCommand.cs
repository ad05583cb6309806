/*
 * Disconnects the TargetModel passed as the parameter.
 */
using System;
using System.Windows.Input;
using SyreLio.Target.Model;

namespace SyreLio.EtherCATConfig.Command.MenuDiagnosticsCommand
{
    class DisconnectTargetDiagnosticsCommand : ICommand
    {
        public void Execute(object parameter)
        {
            TargetModel targetModel = parameter as TargetModel;
            if (targetModel != null)
            {
                targetModel.Disconnect();
            }
        }
        /// <summary>
        /// Enabled only for a connected TargetModel; null or other types disable it, and Execute
        /// ignores them too.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            TargetModel targetModel = parameter as TargetModel;
            return (targetModel != null && targetModel.Connected == true);
        }
        public event EventHandler CanExecuteChanged;
    }
}
