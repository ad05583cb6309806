/*
 * Stops a group of axes when given a GMAS axis motion tool model. It checks that a target is
 * selected and connected, then sends a buffered group stop using the group's own stop deceleration
 * and jerk. Errors from the motion library go back to the model as an error code, and any other
 * failure goes back as a message.
 */
using System;
using System.Windows.Input;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Command.GMAS
{
    public class GroupStopAxesCommand : ICommand
    {
        #region ICommand Members


        /// <summary>
        /// Determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">parameter Operator</param>
        /// <returns>Boolean value - true the command can be executed.otherwise false-the command can’t be executed</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Event occurred after command executes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">parameter Argument</param>
        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                if (vm != null)
                {
                    // The two checks throw exceptions that the general catch below reports under
                    // the Stop resource, so a missing or offline target never reaches the motion
                    // call.
                    if (vm.SelectedTarget == null)
                    {
                        throw new NoTargetSelectedException();
                    }
                    if (vm.SelectedTarget.Connected == false)
                    {
                        throw new TargetIsOfflineException();
                    }
                    var target = vm.SelectedTarget as GMASGroupTargetModel;
                    // The group's StopDeceleration and Jerk are cast to float for GroupStop, and
                    // the stop is issued in buffered mode.
                    target.MmcGroup.GroupStop((float)target.MmcGroup.StopDeceleration
                                              , (float)target.MmcGroup.Jerk
                                              , MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE);
                }
            }
            catch (MMCException error)
            {
                // vm is never null in either catch, because the try body runs code only when vm is
                // set.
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
