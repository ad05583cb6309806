using System;
using System.Windows.Input;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;

namespace SyreLio.Tools.Command.ParameterExplorer
{
    /// <summary>
    /// Sets the parameters of the explorer's selected device to their defaults: the controller's
    /// global parameters, or RS for a drive. The explorer's model shows the new values once the
    /// device's parameter container reports the change.
    /// </summary>
    public class ResetToDefaultCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            ParametersExplorerModel toolModel = parameter as ParametersExplorerModel;
            return toolModel != null && toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected &&
                   toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            ParametersExplorerModel toolModel = (ParametersExplorerModel)parameter;
            if (toolModel.SelectedModel.IsGmasTarget)
            {
                GMASCommunicationTCP communication = toolModel.SelectedTarget.Communication as GMASCommunicationTCP;
                if (communication != null)
                {
                    communication.SetDefaultParametersGlobalBase();
                }
            }
            else
            {
                SingleAxisTargetModel drive = toolModel.SelectedTarget as SingleAxisTargetModel;
                string response;
                DeviceErrorMessage deviceError;
                if (drive != null && !drive.SendCommandCheckErr("RS", out response, out deviceError, 4000))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                }
            }
        }
    }
}
