/*
 * Starts DS402 homing on a GmasAxisMotionToolModel by running the repository's AxisHomeDS402Action
 * on its CommandsToolModel; other parameter types are ignored. MMC controller exceptions reach the
 * model as their numeric error code, and every other exception is reported under "MultiMotion"
 * with the AxisHoming text and the exception message.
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
    public class AxisHomeDS402Command : ICommand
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
                    // The repository is queried by type on each call and the result is cast, so an
                    // entry of another type would throw InvalidCastException and be reported by
                    // the general catch.
                    var action = (AxisHomeDS402Action)ActionsRepository.Instance.GetIAction(typeof(AxisHomeDS402Action));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion", Resources.AxisHoming, exception.Message);
            }
        }

        #endregion
    }
}
