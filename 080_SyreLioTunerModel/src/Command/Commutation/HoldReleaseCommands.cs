using System;
using System.Windows.Input;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Commutation;

namespace SyreLio.Tuner.Command.Commutation
{
    /// <summary>
    /// Holds the motor in place on the commutation page: the parameters the hold changes are
    /// backed up and the motor is switched on.
    /// </summary>
    public class HoldCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is CommutationPageModel;
        }

        public void Execute(object parameter)
        {
            CommutationPageModel page = parameter as CommutationPageModel;
            SingleAxisTargetModel target = page != null && page.ToolModel != null ? page.ToolModel.SelectedDrive : null;
            if (target == null || !target.Connected || page.CommutationModel == null)
                return;

            page.CommutationModel.TargetModel = target;
            if (page.CommutationModel.InitHoldParamsBackup(page.SelectedAutoPhasingMethod.Key == AutoPhasingID.DigitalHalls, false)
                && CommandUtils.SendMotorCommand(1, target))
            {
                page.IsHoldState = true;
            }
        }
    }

    /// <summary>
    /// Releases the held motor: it is switched off and the parameters the hold changed are
    /// restored.
    /// </summary>
    public class ReleaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is CommutationPageModel;
        }

        public void Execute(object parameter)
        {
            CommutationPageModel page = parameter as CommutationPageModel;
            SingleAxisTargetModel target = page != null && page.ToolModel != null ? page.ToolModel.SelectedDrive : null;
            if (target == null || !target.Connected)
                return;

            if (CommandUtils.SendMotorCommand(0, target))
            {
                if (page.CommutationModel != null)
                    page.CommutationModel.RestoreHoldParamsBackup();
                page.IsHoldState = false;
            }
        }
    }
}
