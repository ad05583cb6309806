/*
 * Requests the bootstrap state for the selected slave by passing the bound state page model to
 * InitCommandSlave.StateSlaveCommand. CanExecute always returns true.
 */
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCATConfig.Model;
using System;
using System.Windows.Input;

namespace SyreLio.EtherCATConfig.Command.DiagnosticSlave
{
    public class BootstrapCommandSlave : ICommand
    {
        DiagnosticPageModel diagnosticModel;

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            InitCommandSlave.StateSlaveCommand(parameter, EtherCATState.BOOTSTRAP);
        }
    }
}
