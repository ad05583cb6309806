/*
 * Resets an axis through AxisResetAction for any GmasAxisMotionBaseToolModel. Status models are
 * passed to the action as they are, and other models are taken as GmasAxisMotionToolModel and
 * contribute their CommandsToolModel. MMC exceptions are reported by code, and others under
 * "MultiMotion" with the Reset text.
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
   

    public class AxisResetCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var model = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                if (model != null)
                {
                    var action = (AxisResetAction)ActionsRepository.Instance.GetIAction(typeof(AxisResetAction));
                    // The same status-or-commands dispatch as the on/off command, so either kind
                    // of model can trigger a reset.
                    if (model is GmasAxisStatusModel)
                    {
                        action.Execute(model);
                    }
                    else
                    {
                        action.Execute((model as GmasAxisMotionToolModel).CommandsToolModel);
                    }
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion",Resources.Reset, exception.Message);
            }
        }

        #endregion
    }
}
