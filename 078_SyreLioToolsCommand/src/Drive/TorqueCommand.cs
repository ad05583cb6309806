/*
 * SingleTorqueCommand4 and SingleTorqueCommand5 differ only in which save action runs before
 * TorqueCommandAction. Both need a SingleAxisMotionToolModel with a selected target and return
 * without doing anything otherwise.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
    public class SingleTorqueCommand4 : ICommand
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

            // The save step runs on the tool first, so the drive model is updated before the
            // action on the target runs.
            var action1 = (SaveTorqueCommand4ToDriveModel)ActionsRepository.Instance.GetIAction(typeof(SaveTorqueCommand4ToDriveModel));
            action1.Execute(drive);

            var action2 = (TorqueCommandAction)ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction));
            action2.Execute(drive.SelectedTarget);
        }
    }

    /// <summary>
    /// Same sequence as SingleTorqueCommand4, with SaveTorqueCommand5ToDriveModel as the save step.
    /// </summary>
    public class SingleTorqueCommand5 : ICommand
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

            var action1 = (SaveTorqueCommand5ToDriveModel)ActionsRepository.Instance.GetIAction(typeof(SaveTorqueCommand5ToDriveModel));
            action1.Execute(drive);

            // Both classes end with the same TorqueCommandAction, so only the save step above
            // tells them apart.
            var action2 = (TorqueCommandAction)ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction));
            action2.Execute(drive.SelectedTarget);
        }
    }
}
