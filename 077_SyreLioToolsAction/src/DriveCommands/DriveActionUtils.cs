/*
 * Static helpers that send a command to a single-axis target and report any device error through
 * the shared ErrorDispatchingService, returning whether the command succeeded.
 */
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class DriveActionUtils
    {
        public static void RaiseError(DeviceErrorMessage errorMsg)
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(errorMsg);
        }

        public static bool SendCommandCheckErr(SingleAxisTargetModel targetModel, string command, out string response, int timeout = 500)
        {
            response = string.Empty;
            // A disconnected target returns false with an empty response and raises no error
            // message.
            if (targetModel.Connected == false)
            {
                return false;
            }
            DeviceErrorMessage error;
            bool ok = targetModel.SendCommandCheckErr(command, out response, out error, timeout);

            // Only failures are dispatched, and the error is passed on as the target returned it.
            if (ok == false)
                RaiseError(error);

            return ok;
        }

        /// <summary>
        /// Same as the overload above, but discards the response text.
        /// </summary>
        public static bool SendCommandCheckErr(SingleAxisTargetModel targetModel, string command, int timeout = 500)
        {
            if (targetModel.Connected == false)
            {
                return false;
            }
            DeviceErrorMessage error;
            string response;
            bool ok = targetModel.SendCommandCheckErr(command, out response, out error, timeout);

            if (ok == false)
                RaiseError(error);

            return ok;
        }
    }
}
