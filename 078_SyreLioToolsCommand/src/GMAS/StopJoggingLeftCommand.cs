using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Command.GMAS
{
    /// <summary>
    /// Stops the axis behind the commands model, but only while a jog run is held; otherwise the
    /// call does nothing.
    /// </summary>
    public class StopJoggingLeftCommand : ICommand
    {
        #region ICommand Members
        /// <summary>
        /// determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">parameter Operator</param>
        /// <returns>Boolean value - true the command can be executed.otherwise false-the command can’t be executed</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// event occurred after command executes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">parameter Argument</param>
        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionToolModel;
            try
            {
                // Gating on the held flag means calls made after the jog has ended send no stop to
                // the axis.
                if (vm != null && vm.CommandsToolModel.MotionParameters.JoggingRunHeld == true)
                {
                    // The stop action is fetched from the shared action repository on every call.
                    // It runs against the commands model, not the tool model itself.
                    var gmasAxisStopAction = (AxisStopAction)ActionsRepository.Instance.GetIAction(typeof(AxisStopAction));
                    gmasAxisStopAction.Execute(vm.CommandsToolModel);
                }
            }
            catch (MMCException error)
            {
                vm.HandlerError((int)error.MMCError);
            }
            catch (Exception error)
            {
                vm.HandlerError("MultiMotion", Resources.Stop, error.Message);
            }
        }


        #endregion
    }
}
