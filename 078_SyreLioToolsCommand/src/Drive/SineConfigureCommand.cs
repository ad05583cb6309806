/*
 * Configures the sine tester by handing the tool, as ISineTesterModel, and its selected target to
 * SineTesterConfigureAction, then running that action.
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
    public class SineConfigureCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Because && binds tighter than ||, this returns only for a non-AxisMotionToolModel
            // parameter, or for a tool with no target that is not a sine tester. A sine tester
            // without a target goes on with a null TargetModel.
            var drive = parameter as AxisMotionToolModel;
            if (drive == null || 
                drive.SelectedTarget == null && !(drive is ISineTesterModel))
                return;

            var actionSineTesterConfigure = (SineTesterConfigureAction)ActionsRepository.Instance.GetIAction(typeof(SineTesterConfigureAction));

            actionSineTesterConfigure.SineTester = drive as ISineTesterModel;
            actionSineTesterConfigure.TargetModel = (SingleAxisTargetModel)drive.SelectedTarget;

            actionSineTesterConfigure.Execute();
        }
    }
}
