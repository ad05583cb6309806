/*
 * Switches axis drive enable through AxisOnOffAction. It accepts any GmasAxisMotionBaseToolModel:
 * a status model is passed to the action directly, and otherwise the model is taken as a
 * GmasAxisMotionToolModel and its CommandsToolModel is passed. Models in a power group are
 * skipped. Errors are reported by MMC code or with the DriveEnable text.
 */
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Command.Properties;
using System;
using System.Windows.Input;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Command.GMAS
{

    /// <summary>
    /// Active Axis
    /// </summary>
    public class AxisOnOffCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The base type is used so that both status models and motion tool models can be
            // handled by one command.
            var model = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                if (model != null)
                {
                    // A model flagged IsPowerGroup returns here without running the action and
                    // without reporting anything.
                    if (model.IsPowerGroup)
                    {
                        return;
                    }

                    var action = (AxisOnOffAction)ActionsRepository.Instance.GetIAction(typeof(AxisOnOffAction));
                    // The argument type decides what the action receives: for example, a
                    // GmasAxisStatusModel goes in as it is, while a GmasAxisMotionToolModel gives
                    // its CommandsToolModel.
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
                model.HandlerError("MultiMotion", Resources.DriveEnable, exception.Message);
            }
        }

        #endregion
    }
}
