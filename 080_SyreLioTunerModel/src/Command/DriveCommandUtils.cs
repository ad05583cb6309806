using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Sends one of the drive's whole-parameter-set commands (LD, RS) for a paged tool. The drive
    /// raises its load or reset event on success, and the tool then drops its changes and shows
    /// the drive's values again; a refused command is shown to the user.
    /// </summary>
    internal static class DriveCommandUtils
    {
        public static bool CanSend(object parameter)
        {
            ParametersToolModelWithPages toolModel = parameter as ParametersToolModelWithPages;
            SingleAxisTargetModel target = toolModel != null ? toolModel.SelectedDrive : null;
            return target != null && target.Connected && !target.TuningInProgress;
        }

        public static void Send(object parameter, string command)
        {
            if (!CanSend(parameter))
                return;

            SingleAxisTargetModel target = ((ParametersToolModelWithPages)parameter).SelectedDrive;
            string response;
            string error;
            if (!target.SendCommandCheckErr(command, out response, out error, 4000))
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(command, error);
            }
        }
    }
}
