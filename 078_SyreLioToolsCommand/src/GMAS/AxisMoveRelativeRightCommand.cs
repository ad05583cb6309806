/*
 * Performs a relative move to the right, mirroring the left command. The Shift state becomes
 * IsLowSpeed on the CommandsToolModel, and then AxisMoveRelativeRightAction is executed on it.
 * Errors are routed to the model's HandlerError, by MMC code or with the MoveRelativeRight text.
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
    public class AxisMoveRelativeRightCommand : ICommand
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
                    // Holding Shift gives IsLowSpeed true and releasing it gives false; the flag
                    // is written on every execution.
                    model.CommandsToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                    var action = (AxisMoveRelativeRightAction)ActionsRepository.Instance.GetIAction(typeof(AxisMoveRelativeRightAction));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion", Resources.MoveRelativeRight, exception.Message);
            }
        }

        #endregion
    }
}
