using System;
using System.Windows.Input;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Command.Properties;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Tools.Command.GMAS
{
    /// <summary>
    /// Switches the power of the selected axis group. CanExecute always returns true, so the button
    /// stays enabled and failures go to the model's error handler.
    /// </summary>
    public class GroupOnOffCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">parameter operator</param>
        /// <returns>boolean value - true the command can be executed.otherwise false-the command can’t be executed</returns>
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
        /// <param name="parameter">parameter argument</param>
        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                // A parameter that is not an axis motion model makes the command do nothing.
                if (vm != null)
                {
                    vm.RaisePowerGroupEvent();
                }
            }
            catch (MMCException error)
            {
                // Controller library errors are reported by their numeric code; any other
                // exception is reported under the group enable text.
                vm.HandlerError((int)error.MMCError);
            }
            catch (Exception error)
            {
                vm.HandlerError("MultiMotion", Resources.DriveEnableGroup, error.Message);
            }
        }

        #endregion
    }
}
