/*
 * Requests an EtherCAT master state change. Execute asks for INIT, and the static
 * DiagnosticCommand is the shared path that the other master-state commands call with their own
 * target state.
 */
using System;
using System.Windows.Input;
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCATConfig.Model;


namespace SyreLio.EtherCATConfig.Command.DiagnosticMaster
{
    public class InitCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            DiagnosticCommand(parameter, EtherCATState.INIT);
        }
        public static void DiagnosticCommand(object parameter, EtherCATState masterState)
        {
            DiagnosticPageModel diagnosticModel = parameter as DiagnosticPageModel;

            if (diagnosticModel == null)
                return;

            // The requested state is stored on the model before the master call, so it stays set
            // even when the request then fails.
            diagnosticModel.SetRequestedState(masterState);

            byte value = (byte)masterState;

            int returnValue = EtherCATClient.RequestMasterState(diagnosticModel.EtherCATToolModel.MasterHandle, value);

            // Any non-zero code is reported as a failure.
            if (returnValue != 0)
            {
                diagnosticModel.EtherCATToolModel.EtherCATErrors.ShowErrorOutput("RequestMasterState", returnValue);
                return;
            }
        }
    }
}
