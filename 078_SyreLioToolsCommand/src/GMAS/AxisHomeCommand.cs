/*
 * Runs the homing action for an axis bound as a GmasAxisMotionToolModel. The parameter is cast,
 * the AxisHomeAction is fetched from the actions repository, and it is executed on the model's
 * CommandsToolModel. Controller errors are reported by MMC error code, and any other failure is
 * reported with the ZeroPosition resource text.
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
    public class AxisHomeCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Always true, so a control bound to this command is never disabled by it.
        /// </summary>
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
                // Any other parameter type, or null, makes Execute do nothing; the cast itself
                // cannot throw.
                if (model != null)
                {
                    var action = (AxisHomeAction)ActionsRepository.Instance.GetIAction(typeof(AxisHomeAction));
                    action.Execute(model.CommandsToolModel);
                }
            }
            catch (MMCException mmcException)
            {
                model.HandlerError((int)mmcException.MMCError);
            }
            catch (Exception exception)
            {
                model.HandlerError("MultiMotion",Resources.ZeroPosition, exception.Message);
            }
        }

        #endregion
    }
}
