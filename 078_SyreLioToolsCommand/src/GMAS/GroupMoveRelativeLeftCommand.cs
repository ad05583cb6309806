/*
 * Moves the selected group target linearly by the stored Distance values in the negative
 * direction, all axes at once. Each group axis takes the negated Distance value whose name matches
 * it, speed is the configured value or one tenth of it while Shift is held, and MoveLinearRelative
 * runs with the group's buffered mode. MMC exceptions go to the tool model as error codes, other
 * exceptions as a message.
 */
using System;
using System.Linq;
using System.Windows.Input;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Command.Properties;

namespace SyreLio.Tools.Command.GMAS
{
    /// <summary>
    /// The group move relative left command. 
    /// </summary>
    public class GroupMoveRelativeLeftCommand : ICommand
    {
        /// <summary>
        /// The can execute.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Enabled for any parameter.
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The execute.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        public void Execute(object parameter)
        {
            var axesMotionToolModel = parameter as GmasAxisMotionToolModel;

            try
            {
                var groupTargetModel = axesMotionToolModel.StatusToolModel.SelectedTarget as GMASGroupTargetModel;
                // Ordered like Axes.Values; an axis without a same-named Distance entry keeps 0
                // and therefore does not move.
                var distance = new double[groupTargetModel.Axes.Count];

                for (var i = 0; i < groupTargetModel.Axes.Values.Count; i++)
                {
                    for (var j = 0; j < axesMotionToolModel.GroupCommandsToolModel.Distance.Count; j++)
                    {
                        // Exact name match; a repeated name in Distance means the last entry is
                        // used.
                        if (groupTargetModel.Axes.Values.ToList()[i].Name
                            == axesMotionToolModel.GroupCommandsToolModel.Distance[j].Name)
                        {
                            // Negated so the move goes left: a Distance of 2.5 becomes -2.5.
                            distance[i] = -axesMotionToolModel.GroupCommandsToolModel.Distance[j].Value;
                        }
                    }
                }

                // Shift held during execution selects low speed, and the flag is stored on the
                // model.
                axesMotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                float speed;

                if (axesMotionToolModel.IsLowSpeed)
                {
                    // One tenth of the configured speed, e.g. 20 becomes 2.
                    speed = axesMotionToolModel.GroupCommandsToolModel.MotionParameters.Speed / 10f;
                }
                else
                {
                    speed = axesMotionToolModel.GroupCommandsToolModel.MotionParameters.Speed;
                }

                groupTargetModel.MmcGroup.MoveLinearRelative(
                    speed,
                    distance,
                    groupTargetModel.MmcGroup.GroupBufferedMode);
            }
            catch (MMCException mmcEx)
            {
                // MMC library failures are forwarded as their numeric error code.
                axesMotionToolModel.HandlerError((int)mmcEx.MMCError);
            }
            catch (Exception ex)
            {
                axesMotionToolModel.HandlerError("MultiMotion", Resources.MoveAbsoluteRelative, ex.Message);
            }
        }
    }
}
