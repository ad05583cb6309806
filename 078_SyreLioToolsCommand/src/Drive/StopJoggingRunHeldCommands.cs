using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
    /// <summary>
    /// Sent when the left jog button is released: stops the drive, but only while jogging runs
    /// as long as the button is held; otherwise the jog keeps running and nothing is sent.
    /// </summary>
    public class StopJoggingRunHeldLeft : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var axisMotionToolModel = parameter as AxisMotionToolModel;
            if (axisMotionToolModel == null || axisMotionToolModel.SelectedTarget == null || !axisMotionToolModel.JoggingRunHeld)
                return;

            var action = (DriveStopAction)ActionsRepository.Instance.GetIAction(typeof(DriveStopAction));
            action.Execute(axisMotionToolModel.SelectedTarget);
        }
    }

    /// <summary>
    /// Same as StopJoggingRunHeldLeft, for the right jog button.
    /// </summary>
    public class StopJoggingRunHeldRight : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var axisMotionToolModel = parameter as AxisMotionToolModel;
            if (axisMotionToolModel == null || axisMotionToolModel.SelectedTarget == null || !axisMotionToolModel.JoggingRunHeld)
                return;

            var action = (DriveStopAction)ActionsRepository.Instance.GetIAction(typeof(DriveStopAction));
            action.Execute(axisMotionToolModel.SelectedTarget);
        }
    }
}
