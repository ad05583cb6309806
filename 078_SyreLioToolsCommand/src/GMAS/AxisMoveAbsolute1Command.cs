/*
 * Moves an axis to absolute position number 1. It writes the Shift-based IsLowSpeed flag and
 * AbsPositionNumber = 1 into the CommandsToolModel, then runs the shared AxisMoveAbsoluteAction on
 * it. MMC errors are reported by code, and others with the MoveAbsolute text.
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
    public class AxisMoveAbsolute1Command : ICommand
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
                    // AxisMoveAbsolute2Command runs the same action but writes 2 here; this value
                    // is what tells the two apart, so it has to be set before Execute.
                    model.CommandsToolModel.AbsPositionNumber = 1;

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
