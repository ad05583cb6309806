/*
 * Jogs an axis right in the same way as the left jog command, but through AxisJoggingRightAction.
 * The commands model's IsLowSpeed is refreshed from the Shift key first. MMC exceptions are
 * reported by error code, and others with the JoggingRight resource text and the exception
 * message.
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
    public class AxisJoggingRightCommand : ICommand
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
                    // Read at execution time, so holding Shift while clicking selects low speed;
                    // IsLowSpeed is reset to false on every unshifted click.
                    model.CommandsToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

                    var action = (AxisJoggingRightAction)ActionsRepository.Instance.GetIAction(typeof(AxisJoggingRightAction));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion", Resources.JoggingRight, exception.Message);
            }
        }

        #endregion
    }
}
