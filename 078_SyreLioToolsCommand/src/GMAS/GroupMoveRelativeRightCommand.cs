/*
 * Issues a relative linear move of a GMAS axis group from the tool model passed as the command
 * parameter. Each axis of the selected group target is matched by name to a distance entry.
 * Holding Shift uses one tenth of the configured speed. Motion-library errors are reported through
 * the model by error code, and other errors are reported as text.
 */
#region Using Directives

using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;
using System.Linq;
using System.Windows.Input;

#endregion

namespace SyreLio.Tools.Command.GMAS
{
    public class GroupMoveRelativeRightCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Always enabled, and CanExecuteChanged is never raised, so the availability of the
            // command never changes.
            return true;
        }

        #region CanExecuteChanged

        public event EventHandler CanExecuteChanged;

        #endregion

        public void Execute(object parameter)
        {
            var gmasVectorMotionToolModel = parameter as GmasAxisMotionToolModel;
            try
            {
                var target = gmasVectorMotionToolModel.StatusToolModel.SelectedTarget as GMASGroupTargetModel;
                // Distances follow the order of the dictionary's values. An axis with no matching
                // name keeps 0, and if a name repeats in Distance, the last match wins.
                double[] distances = new double[target.Axes.Count];
                for (int i = 0; i < target.Axes.Values.Count; i++)
                {
                    for (int j = 0; j < gmasVectorMotionToolModel.GroupCommandsToolModel.Distance.Count; j++)
                    {
                        if (target.Axes.Values.ToList()[i].Name ==
                            gmasVectorMotionToolModel.GroupCommandsToolModel.Distance[j].Name)
                        {
                            distances[i] = gmasVectorMotionToolModel.GroupCommandsToolModel.Distance[j].Value;
                        }
                    }
                }
                gmasVectorMotionToolModel.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

                // Example: a Speed of 50 with Shift held gives 5.0.
                var speed = gmasVectorMotionToolModel.IsLowSpeed ? gmasVectorMotionToolModel.GroupCommandsToolModel.MotionParameters.Speed / 10.0f :
                        gmasVectorMotionToolModel.GroupCommandsToolModel.MotionParameters.Speed;

                target.MmcGroup.MoveLinearRelative(speed, distances,
                    target.MmcGroup.GroupBufferedMode);
            }
            catch (MMCException exception)
            {
                gmasVectorMotionToolModel.HandlerError((int)exception.MMCError);
            }
            catch (Exception exception)
            {
                // A selected target that is not a GMASGroupTargetModel arrives here as a null
                // reference.
                gmasVectorMotionToolModel.HandlerError("MultiMotion", Resources.MoveAbsoluteRelativeRight, exception.Message);
            }
        }

        #endregion
    }
}
