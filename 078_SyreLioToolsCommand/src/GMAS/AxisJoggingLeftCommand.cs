/*
 * Jogs an axis left by running AxisJoggingLeftAction on the CommandsToolModel of a
 * GmasAxisMotionToolModel. Before the action runs, IsLowSpeed on that commands model is set from
 * whether Shift is held at that moment. Errors go back to the model: MMC errors as a code, and
 * others with the JoggingLeft text.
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
    public class AxisJoggingLeftCommand : ICommand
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
                    // Set before Execute so the action receives the current Shift state. For
                    // example, a click with Shift held sets IsLowSpeed true, and a plain click
                    // sets it false, overwriting any earlier value.
                    model.CommandsToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

                    var action = (AxisJoggingLeftAction)ActionsRepository.Instance.GetIAction(typeof(AxisJoggingLeftAction));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion", Resources.JoggingLeft, exception.Message);
            }
        }

        #endregion
    }
}
