/*
 * Shows the last error recorded on the model's selected target. It reads LastErrorMessage from a
 * GMAS network or group target and hands a non-null message to ErrorDispatchingService.
 */
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;
using System.Windows.Input;

namespace SyreLio.Tools.Command.GMAS
{
    public class AxisSeeErrorCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var model = parameter as GmasAxisMotionBaseToolModel;
            if (model == null)
                return;

            DeviceErrorMessage errorMessage = null;
            // Only network and group targets are checked; any other SelectedTarget, or null,
            // leaves errorMessage null.
            if (model.SelectedTarget is GMASNetworkTargetModel)
            {
                errorMessage = (model.SelectedTarget as GMASNetworkTargetModel).LastErrorMessage;
            }
            else if (model.SelectedTarget is GMASGroupTargetModel)
            {
                errorMessage = (model.SelectedTarget as GMASGroupTargetModel).LastErrorMessage;
            }
            // When no message has been stored, nothing is shown and the command returns silently.
            if (errorMessage != null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
            }

        }

        #endregion
    }
}
