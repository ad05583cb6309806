/*
 * Moves the selected GMAS axis by the configured relative distance in the negative sense, either
 * once or repeatedly. Execute first checks that a connected network target with an axis is
 * selected. It derives speed and buffered mode from the motion parameters and negates
 * RelativePosition. RelativeIsRepetitive then chooses between MoveRelativeRepetitive and
 * MoveRelative, and the connection's last command text is logged. The parameterless Execute always
 * throws.
 */
using System;

using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.GMAS
{
    /// <summary>
    /// Axis Move Relative Left action.
    /// </summary>
    public class AxisMoveRelativeLeftAction : IActionBaseExt<GmasAxisCommandsModel>
    {
        #region Fields...
        /// <summary>
        /// Tool model that contains all constant and dynamic variables.
        /// </summary>
        private GmasAxisCommandsModel _toolModel;
        #endregion Fields

        #region IActionBaseExt Members

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="param">Tool model.</param>
        public void Execute(GmasAxisCommandsModel param)
        {
            // The field is overwritten on each call, so a reused instance acts on the latest
            // model.
            this._toolModel = param;

            // The direct cast requires a GMASNetworkTargetModel; only a null target or a null axis
            // becomes NoTargetSelectedException.
            if (this._toolModel.SelectedTarget == null || ((GMASNetworkTargetModel)this._toolModel.SelectedTarget).Axis == null)
            {
                throw new NoTargetSelectedException();
            }

            if (!this._toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }

            // Calculate speed.
            float speed;
            // Low speed is a tenth of Speed, for example 200 becomes 20.
            if (this._toolModel.IsLowSpeed)
            {
                speed = this._toolModel.MotionParameters.Speed / 10f;
            }
            else
            {
                // The buffered mode below keeps buffered mode only for the MC_BUFFERED_MODE filter
                // value; any other value blends low.
                speed = this._toolModel.MotionParameters.Speed;
            }
            // Calculate BufferedMode.
            MC_BUFFERED_MODE_ENUM bufferedModeMode =  this._toolModel.MotionParameters.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE : MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;

            // Perform the function for selected target.
            MMCSingleAxis axis = ((GMASNetworkTargetModel)this._toolModel.SelectedTarget).Axis;
            // The motion parameters must be a GmasAxisMotionModel here. The as-cast gives null for
            // any other type, and the property access then throws NullReferenceException.
            if((this._toolModel.MotionParameters as GmasAxisMotionModel).RelativeIsRepetitive)
            {
                // 0 - RelativePosition flips the sign, so a distance of 25 becomes -25, and a
                // negative setting moves the other way. Only the repetitive variant also passes
                // DwellTime.
                axis.MoveRelativeRepetitive(0-(this._toolModel.MotionParameters as GmasAxisMotionModel).RelativePosition, speed, this._toolModel.MotionParameters.Acceleration,
                                        this._toolModel.MotionParameters.Deceleration, this._toolModel.MotionParameters.Jerk,
                                        this._toolModel.MotionParameters.DwellTime, this._toolModel.MotionParameters.Direction,
                                        bufferedModeMode);
            }
            else
            {
                // Moves the axis by the specified relative distance with the specified velocity, direction, acceleration, deceleration, and jerk.
                axis.MoveRelative(0-(this._toolModel.MotionParameters as GmasAxisMotionModel).RelativePosition, speed, this._toolModel.MotionParameters.Acceleration,
                                        this._toolModel.MotionParameters.Deceleration, this._toolModel.MotionParameters.Jerk,
                                        this._toolModel.MotionParameters.Direction,
                                        bufferedModeMode);
            }

            // Runs only after the move call returns; it records the last command text for this
            // axis's connection at Debug level.
            Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(GmasAxisCommandsModel));
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute()
        {
            // Always throws, because the action needs a command model.
            throw new NotSupportedException();
        }
        #endregion
    }
}
