/*
 * Drives every axis of the selected group target in one linear absolute move to the stored
 * Position1 coordinates. Execute gathers a target per group axis by name, picks full or one-tenth
 * speed from the Shift key, and hands both to MoveLinearAbsolute with the group's own buffered
 * mode. Library errors are reported by error code, others by message.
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
    /// The group move absolute 1 command. 
    /// </summary>
    public class GroupMoveAbsolute1Command : ICommand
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
                // Slot i matches the i-th entry of Axes.Values; an axis with no Position1 entry of
                // the same name keeps the default 0 and is driven to absolute position 0.
                var postion = new double[groupTargetModel.Axes.Count];

                for (var i = 0; i < groupTargetModel.Axes.Values.Count; i++)
                {
                    for (var j = 0; j < axesMotionToolModel.GroupCommandsToolModel.Position1.Count; j++)
                    {
                        // Exact name match; if Position1 repeats a name, the later entry wins
                        // because each match overwrites.
                        if (groupTargetModel.Axes.Values.ToList()[i].Name
                            == axesMotionToolModel.GroupCommandsToolModel.Position1[j].Name)
                        {
                            postion[i] = axesMotionToolModel.GroupCommandsToolModel.Position1[j].Value;
                        }
                    }
                }

                // Shift held at the moment of execution selects low speed, and the choice is kept
                // on the model.
                axesMotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                float speed;

                if (axesMotionToolModel.IsLowSpeed)
                {
                    // One tenth of the configured speed, e.g. 50 becomes 5.
                    speed = axesMotionToolModel.GroupCommandsToolModel.MotionParameters.Speed / 10f;
                }
                else
                {
                    speed = axesMotionToolModel.GroupCommandsToolModel.MotionParameters.Speed;
                }

                groupTargetModel.MmcGroup.MoveLinearAbsolute(speed, postion, groupTargetModel.MmcGroup.GroupBufferedMode);
            }
            catch (MMCException mmcEx)
            {
                // MMC library failures are forwarded as their numeric error code.
                axesMotionToolModel.HandlerError((int)mmcEx.MMCError);
            }
            catch (Exception ex)
            {
                axesMotionToolModel.HandlerError("MultiMotion", Resources.MoveAbsoluteGroup, ex.Message);
            }
        }
    }
}
