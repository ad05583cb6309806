using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
    /// <summary>
    /// Saves torque command 1 into the drive model, then sends the shared TorqueCommandAction, as
    /// SingleTorqueCommand4 does for its own value.
    /// </summary>
    public class SingleTorqueCommand1 : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var drive = parameter as SingleAxisMotionToolModel;
            if (drive == null || drive.SelectedTarget == null)
                return;

            var action1 = (SaveTorqueCommand1ToDriveModel)ActionsRepository.Instance.GetIAction(typeof(SaveTorqueCommand1ToDriveModel));
            action1.Execute(drive);

            var action2 = (TorqueCommandAction)ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction));
            action2.Execute(drive.SelectedTarget);
        }
    }

    public class SingleTorqueCommand2 : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var drive = parameter as SingleAxisMotionToolModel;
            if (drive == null || drive.SelectedTarget == null)
                return;

            var action1 = (SaveTorqueCommand2ToDriveModel)ActionsRepository.Instance.GetIAction(typeof(SaveTorqueCommand2ToDriveModel));
            action1.Execute(drive);

            var action2 = (TorqueCommandAction)ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction));
            action2.Execute(drive.SelectedTarget);
        }
    }

    public class SingleTorqueCommand3 : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var drive = parameter as SingleAxisMotionToolModel;
            if (drive == null || drive.SelectedTarget == null)
                return;

            var action1 = (SaveTorqueCommand3ToDriveModel)ActionsRepository.Instance.GetIAction(typeof(SaveTorqueCommand3ToDriveModel));
            action1.Execute(drive);

            var action2 = (TorqueCommandAction)ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction));
            action2.Execute(drive.SelectedTarget);
        }
    }
}
