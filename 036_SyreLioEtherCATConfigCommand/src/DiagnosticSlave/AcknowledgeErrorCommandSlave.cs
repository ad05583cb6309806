/*
 * Clears the error state of the slave currently selected in the tool model, using that slave's
 * negated auto-increment address. It shows the returned code when that code is non-zero.
 */
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.DiagnosticSlave
{
    public class AcknowledgeErrorCommandSlave : ICommand
    {
        DiagnosticPageModel diagnosticModel;

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The parameter must be a StatePageModel; anything else, including null, makes the
            // command do nothing.
            StatePageModel statePageModel = parameter as StatePageModel;

            if (statePageModel == null)
                return;

            int returnValue;
            // A stored address of 1 is sent as -1.
            short AutoIncAddr = (short)(-statePageModel.EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);
            returnValue = EtherCATClient.ClearSlaveStateError(statePageModel.EtherCATToolModel.MasterHandle, AutoIncAddr);

            if (returnValue != 0)
            {
                statePageModel.EtherCATToolModel.EtherCATErrors.ShowErrorOutput("ClearSlaveStateError", returnValue);
            }

        }
    }
}
