/*
 * Requests an EtherCAT state for the slave selected in the tool model. Execute asks for INIT, and
 * the static StateSlaveCommand is the shared path used by the other slave-state commands.
 */
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCATConfig.Model;
using System;
using System.Windows.Input;

namespace SyreLio.EtherCATConfig.Command.DiagnosticSlave
{
    public class InitCommandSlave : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            StateSlaveCommand(parameter, EtherCATState.INIT);
        }

        public static void StateSlaveCommand(object parameter, EtherCATState masterState)
        {
            StatePageModel statePageModel = parameter as StatePageModel;

            if (statePageModel == null)
                return;

            // The requested state is recorded on the page model before the request is sent, so it
            // remains set if the request fails.
            statePageModel.SetRequestedState(masterState);

            byte value = (byte)masterState;

            int returnValue;
            // For example, a stored address of 3 is sent as -3.
            short AutoIncAddr = (short)(-statePageModel.EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);

            returnValue = EtherCATClient.RequestSlaveState(statePageModel.EtherCATToolModel.MasterHandle, AutoIncAddr, value);
            if (returnValue != 0)
            {
                statePageModel.EtherCATToolModel.EtherCATErrors.ShowErrorOutput("RequestSlaveState", returnValue);
            }
        }
    }
}
