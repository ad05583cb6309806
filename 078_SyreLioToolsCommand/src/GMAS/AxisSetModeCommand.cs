/*
 * Applies an axis motion mode through AxisSetModeAction. For a GmasAxisMotionToolModel, the mode
 * shown in StatusToolModel is first copied into CommandsToolModel, which is then passed to the
 * action. A GmasAxisStatusModel is passed directly. The action runs only when the selected target
 * is a GMAS network target whose name is not the None resource. Errors are reported by MMC code or
 * with the ModeSet text.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;
using System.Windows.Input;

namespace SyreLio.Tools.Command.GMAS
{
    /// <summary>
    /// Set axis mode.
    /// </summary>
    public class AxisSetModeCommand : ICommand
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
            if (model == null)
                return;
            // && binds tighter than ||, so this reads as (motion tool model with commands and
            // MotionMode != 0) or a status model. For example, a motion tool model whose status
            // MotionMode is 0 does nothing, while any status model always proceeds.
            if (model is GmasAxisMotionToolModel
                && (model as GmasAxisMotionToolModel).CommandsToolModel != null
                && (model as GmasAxisMotionToolModel).StatusToolModel.MotionMode != 0
                || model is GmasAxisStatusModel)
            {

                try
                {
                    // The status mode is copied into the commands model before the action call so
                    // the action sees the selected mode; this happens even if the target check
                    // below then skips the action.
                    if (model is GmasAxisMotionToolModel)
                    {
                        (model as GmasAxisMotionToolModel).CommandsToolModel.MotionMode = (model as GmasAxisMotionToolModel).StatusToolModel.MotionMode;
                    }
                    var action = (AxisSetModeAction)ActionsRepository.Instance.GetIAction(typeof(AxisSetModeAction));

                    // Group targets, or a network target named None, fall through without calling
                    // the action or reporting an error.
                    if (model.SelectedTarget is GMASNetworkTargetModel
                        && (model.SelectedTarget as GMASNetworkTargetModel).Name != Resources.None)
                    {
                        if (model is GmasAxisMotionToolModel)
                        {
                            action.Execute((model as GmasAxisMotionToolModel).CommandsToolModel);
                        }
                        else
                        {
                            // Status models reach this branch and are passed to the action without
                            // a separate commands model.
                            action.Execute(model);
                        }
                    }
                }
                catch (MMCException mmcException)
                {
                    model.HandlerError((int)mmcException.MMCError);
                }
                catch (Exception exception)
                {
                    model.HandlerError("MultiMotion",Resources.ModeSet, exception.Message);
                }


            }
        }

        #endregion
    }
}
