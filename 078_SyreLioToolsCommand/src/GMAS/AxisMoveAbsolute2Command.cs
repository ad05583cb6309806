/*
 * Moves an axis to absolute position number 2. It sets IsLowSpeed from Shift and AbsPositionNumber
 * = 2 on the CommandsToolModel, then executes the AxisMoveAbsoluteAction it shares with the
 * position-1 command. Failures are reported with the MoveAbsolute text, or by MMC code.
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
    public class AxisMoveAbsolute2Command : ICommand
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
                    model.CommandsToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                    // This overwrites whatever number the previous absolute move left on the
                    // shared commands model; without it, the action would use that stale value.
                    model.CommandsToolModel.AbsPositionNumber = 2;

                    var action = (AxisMoveAbsoluteAction)ActionsRepository.Instance.GetIAction(typeof(AxisMoveAbsoluteAction));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion", Resources.MoveAbsolute, exception.Message);
            }
        }

        #endregion
    }
}
