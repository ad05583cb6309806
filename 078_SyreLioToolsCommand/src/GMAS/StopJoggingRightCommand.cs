using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Command.GMAS
{
    /// <summary>
    /// Same flow as the left jog stop. Only the resource text used in the error message differs.
    /// </summary>
    public class StopJoggingRightCommand : ICommand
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
                // No stop is sent unless a jog run is currently held.
                if (vm != null && vm.CommandsToolModel.MotionParameters.JoggingRunHeld == true)
                {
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
                // Non-controller errors are reported with the jog-right stop text.
                vm.HandlerError("MultiMotion", Resources.StopJoggingRight, error.Message);
            }
        }


        #endregion
    }
}
