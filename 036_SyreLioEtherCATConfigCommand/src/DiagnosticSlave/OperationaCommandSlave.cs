/*
 * Requests the operational state for the selected slave through
 * InitCommandSlave.StateSlaveCommand, which does nothing unless the parameter is a StatePageModel.
 * Execution is always allowed.
 */
using System;
using System.Windows.Input;
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCATConfig.Model;


namespace SyreLio.EtherCATConfig.Command.DiagnosticSlave
{
    public class OperationaCommandSlave : ICommand
    {
        private DiagnosticPageModel diagnosticModel;
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            InitCommandSlave.StateSlaveCommand(parameter, EtherCATState.OPERATIONAL);
        }
    }
}
