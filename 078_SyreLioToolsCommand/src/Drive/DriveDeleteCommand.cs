/*
 * Removes one axis motion column from a multi-axis motion tool. The column's AxisMotionToolModel
 * arrives as the command parameter and goes straight to the DeleteAxisMotionViewAction resolved
 * from the ActionsRepository. CanExecute always returns true, so the type check in Execute is the
 * only guard.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Workspace.Model;
using SyreLio.Core.Model;

namespace SyreLio.Tools.Command.Drive
{
    public class DriveDeleteCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired axis motion tool column to delete:
            AxisMotionToolModel axisMotionToolModel = parameter as AxisMotionToolModel;
            // A null parameter, or one of any other type, ends the call before the repository is
            // touched.
            if (axisMotionToolModel == null)
            {
                return;
            }
            // Delete target axis motion column of specific tool model
            IActionBaseExt<IToolModel> deleteAxisMotionViewAction = ActionsRepository.GetInstance().GetIAction(typeof(DeleteAxisMotionViewAction)) as IActionBaseExt<IToolModel>;
            // The column model itself, not its parent tool, is what the delete action receives.
            deleteAxisMotionViewAction.Execute(axisMotionToolModel);
        }
    }
}
