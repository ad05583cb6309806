/*
 * Performs a relative move to the left on a GmasAxisMotionToolModel. It sets IsLowSpeed on the
 * CommandsToolModel from the Shift key, then runs AxisMoveRelativeLeftAction with that commands
 * model. MMC exceptions go to the model as an error code, and others with the MoveRelativeLeft
 * text.
 */
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;
using System.Windows.Input;

namespace SyreLio.Tools.Command.GMAS
{
    public class AxisMoveRelativeLeftCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var model = parameter as GmasAxisMotionToolModel;
            try
            {
                if (model != null)
                {
                    // Must precede the action call so the move uses the speed chosen by this
                    // click, not the one left by an earlier command.
                    model.CommandsToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                    var action = (AxisMoveRelativeLeftAction)ActionsRepository.Instance.GetIAction(typeof(AxisMoveRelativeLeftAction));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion", Resources.MoveRelativeLeft, exception.Message);
            }
        }

        #endregion
    }
}
