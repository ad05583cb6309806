/*
 * Resets the sine test on the tool's selected target by setting that target as SineResetAction's
 * TargetModel and running the action.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
    public class SineResetCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The guard works the same way as in SineConfigureCommand: a sine tester with no
            // target passes and sets TargetModel to null.
            var drive = parameter as AxisMotionToolModel;
            if (drive == null ||
                drive.SelectedTarget == null && !(drive is ISineTesterModel))
                return;

            var actionSineReset = (SineResetAction)ActionsRepository.Instance.GetIAction(typeof(SineResetAction));

            actionSineReset.TargetModel = (SingleAxisTargetModel)drive.SelectedTarget;
            actionSineReset.Execute();
        }
    }
}
