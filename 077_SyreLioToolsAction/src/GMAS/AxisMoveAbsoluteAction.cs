/*
 * Moves the selected GMAS axis to one of two stored absolute positions, either once or as a
 * repeating motion between them. For a single move, Execute picks the position, derives speed and
 * buffered mode, calls MoveAbsolute and logs the last command. When AbsoluteIsRepetitive is set,
 * it hands the model to MoveRelative on a background task and returns. That routine reads the
 * position through GetActualPosition and first drives the axis to the start point if it is
 * elsewhere. It uses WaitState to see that move start, then begins MoveAbsoluteRepetitive toward
 * the other position.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

using Common.Logging;
using GMASScriptManager = SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.Tools.Action.GMAS
{
    /// <summary>
    /// Axis Move Absolute action.
    /// </summary>
    public class AxisMoveAbsoluteAction : IActionBaseExt<GmasAxisCommandsModel>
    {
        #region Public Methods...
        /// <summary>
        /// Executes the specified command model.
        /// </summary>
        /// <param name="cmdModel">The command model.</param>
        /// <exception cref="System.ArgumentNullException">cmdModel
        /// or
        /// cmdModel
        /// </exception>
        public void Execute(GmasAxisCommandsModel cmdModel)
        {
            // A null model is also reported as NoTargetSelectedException, and the cast still
            // requires a GMASNetworkTargetModel.
            if (cmdModel == null || cmdModel.SelectedTarget == null || ((GMASNetworkTargetModel)cmdModel.SelectedTarget).Axis == null)
            {
                throw new NoTargetSelectedException();
            }

            if (!cmdModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }

            // Absolute positions and the repetition flag exist only on GmasAxisMotionModel, so
            // other motion parameter types are rejected.
            GmasAxisMotionModel targetMotion = cmdModel.MotionParameters as GmasAxisMotionModel;
            if (targetMotion == null)
            {
                throw new ArgumentNullException("cmdModel");
            }

            // A single move goes to AbsolutePosition1 when AbsPositionNumber is 1 and to
            // AbsolutePosition2 for any other value.
            if (targetMotion.AbsoluteIsRepetitive)
            {
                // The repetitive sequence polls the axis, so it runs on a background task. Execute
                // returns at once and writes no command log. Errors inside the task reach the
                // model's HandlerError instead of the caller.
                Task.Factory.StartNew(() =>
                    {
                        this.MoveRelative(cmdModel);
                    });
                return;
            }

            // Points Table.
            double targetPosition = cmdModel.AbsPositionNumber == 1 ? targetMotion.AbsolutePosition1 : targetMotion.AbsolutePosition2;

            // Calculate speed.
            float speed = cmdModel.IsLowSpeed ? cmdModel.MotionParameters.Speed / 10f : cmdModel.MotionParameters.Speed;

            // Calculate BufferedMode.
            MC_BUFFERED_MODE_ENUM bufferedModeMode = targetMotion.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE : MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;

            // Perform the function for selected target.
            MMCSingleAxis axis = ((GMASNetworkTargetModel)cmdModel.SelectedTarget).Axis;

            // Moves the axis to the specified absolute position with the specified velocity, direction, acceleration, deceleration, and jerk.
            axis.MoveAbsolute(targetPosition, speed, targetMotion.Acceleration, targetMotion.Deceleration,
                targetMotion.Jerk, targetMotion.Direction, bufferedModeMode);

            // Written only after MoveAbsolute returns without throwing.
            Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(GmasAxisCommandsModel));
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Privates...
        /// <summary>
        /// Polls the status every 10 ms after the sleep. It returns true once the in-motion bit
        /// appears and false on standstill, on disabled, or when the axis is null or no longer
        /// valid. In-motion is tested first, so it wins if standstill is also set. While the axis
        /// stays valid and none of these bits appear, polling continues.
        /// </summary>
        private bool WaitState(MMCSingleAxis axis)
        {
            if (axis == null)
            {
                return false;
            }

            while (axis.IsValid)
            {
                Thread.Sleep(10);
                uint status = axis.ReadStatus();
                if ((status & (uint)MC_AXIS_STATUS_WORD_BITS.MC_IN_MOTION_SW) != 0)
                {
                    return true;
                }

                if ((status & (uint)MC_AXIS_STATUS_WORD_BITS.MC_STND_STILL_SW) != 0 ||
                    (status & (uint)MC_AXIS_STATUS_WORD_BITS.MC_DISABLED_SW) != 0)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the position used to decide whether the axis already stands at the start point. In
        /// cyclic synchronous position mode it reads the actual-position parameter over the TCP
        /// link of the model's GmasTarget, addressed by ID, axis name and axis reference. In other
        /// modes it uses the target model's ActualPosition. A non-GMAS target or a non-TCP link
        /// yields 0, which the caller compares like any real position.
        /// </summary>
        private double GetActualPosition(GmasAxisCommandsModel cmdModel)
        {
            GMASNetworkTargetModel selectedGmasTarget = cmdModel.SelectedTarget as GMASNetworkTargetModel;
            if (selectedGmasTarget == null)
            {
                return 0;
            }

            if (selectedGmasTarget.MotionMode == OPM402.OPM402_CYCLIC_SYNC_POSITION_MODE)
            {
                GMASCommunicationTCP communication = cmdModel.GmasTarget.Communication as GMASCommunicationTCP;
                if (communication == null)
                {
                    return 0;
                }

                return communication.GetParameter((uint)Gallerex_Script_Param_Ref.ES_PP_Actual_Position, 0, new GMASScriptManager.ScriptTargetModel
                {
                    ID = selectedGmasTarget.ID,
                    Name = selectedGmasTarget.Axis.AxisName,
                    AxisRef = (int)selectedGmasTarget.Axis.AxisReference
                });
            }

            return selectedGmasTarget.ActualPosition;
        }

        /// <summary>
        /// Runs on the background task, so a missing model, target, axis or motion parameters makes
        /// it return silently instead of throwing.
        /// </summary>
        private void MoveRelative(object param)
        {
            GmasAxisCommandsModel cmdModel = param as GmasAxisCommandsModel;
            if (cmdModel == null)
            {
                return;
            }

            GMASNetworkTargetModel selectedGmasTarget = cmdModel.SelectedTarget as GMASNetworkTargetModel;
            if (selectedGmasTarget == null || selectedGmasTarget.Axis == null)
            {
                return;
            }

            GmasAxisMotionModel motionParameters = cmdModel.MotionParameters as GmasAxisMotionModel;
            if (motionParameters == null)
            {
                return;
            }

            float acceleration = motionParameters.Acceleration;
            float deceleration = motionParameters.Deceleration;
            float jerk = motionParameters.Jerk;
            uint dwellTime = motionParameters.DwellTime;
            MC_DIRECTION_ENUM direction = motionParameters.Direction;
            // Both positions stay 0 unless AbsPositionNumber is 1 or 2. With 1, the axis starts at
            // AbsolutePosition1 and repeats toward AbsolutePosition2; with 2, the roles swap.
            double targetPosition = 0;
            double targetPosition1 = 0;

            if (cmdModel.AbsPositionNumber == 1)
            {
                targetPosition = motionParameters.AbsolutePosition1;
                targetPosition1 = motionParameters.AbsolutePosition2;
            }
            else if (cmdModel.AbsPositionNumber == 2)
            {
                targetPosition = motionParameters.AbsolutePosition2;
                targetPosition1 = motionParameters.AbsolutePosition1;
            }

            float speed = cmdModel.IsLowSpeed ? motionParameters.Speed / 10f : motionParameters.Speed;

            MC_BUFFERED_MODE_ENUM bufferedModeMode = motionParameters.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE : MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;

            try
            {
                double actualPosition = this.GetActualPosition(cmdModel);
                // The positioning move is skipped within 0.0001 of the start point. For example,
                // an actual position of 10.00005 against a target of 10 differs by only 0.00005,
                // so the repetitive move is issued directly.
                if (Math.Abs(actualPosition - targetPosition) > 0.0001)
                {
                    // Cleared first so that IsStopEventSet below reflects only a stop raised
                    // during this sequence.
                    selectedGmasTarget.Axis.StopEventReset();
                    selectedGmasTarget.Axis.MoveAbsolute(targetPosition, speed, acceleration, deceleration, jerk, direction, bufferedModeMode);
                    // WaitState returns once motion starts, not when it ends, so the repetitive
                    // command may be issued while this move is still running. If motion never
                    // starts, the sequence ends here.
                    if (!this.WaitState(selectedGmasTarget.Axis))
                    {
                        return;
                    }

                    // A stop requested after the move began cancels the sequence before the
                    // repetitive motion.
                    if (selectedGmasTarget.Axis.IsStopEventSet())
                    {
                        return;
                    }
                }
                selectedGmasTarget.Axis.MoveAbsoluteRepetitive(targetPosition1, speed, acceleration, deceleration, jerk, dwellTime, direction, bufferedModeMode);
            }
            catch (MMCException ex)
            {
                // Library errors are reported by their MMC error code. Other exceptions are
                // reported with a category, the MoveAbsolute resource text and the exception
                // message.
                cmdModel.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                cmdModel.HandlerError("MultiMotion", Resource.MoveAbsolute, ex.Message);
            }
        }
        #endregion
    }
}
