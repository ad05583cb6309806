/*
 * Asks the EtherCAT master to enter the operational state by handing the bound page model to
 * InitCommand.DiagnosticCommand. Execution is always allowed, and nothing else happens here.
 */
using System;
using System.Windows.Input;
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCATConfig.Model;



namespace SyreLio.EtherCATConfig.Command.DiagnosticMaster
{
    public class OperationaCommand : ICommand
    {
        private DiagnosticPageModel diagnosticModel;
        public bool CanExecute(object parameter)
        {
            return true; 
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            InitCommand.DiagnosticCommand(parameter, EtherCATState.OPERATIONAL);
        }
    }
}
