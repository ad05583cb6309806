/*
 * Starts a continuous velocity move of the selected GMAS axis in the negative sense. Execute
 * checks that a connected network target with an axis is selected. It then derives the speed and
 * buffered mode from the command model's motion parameters and calls MoveVelocity with the negated
 * speed. Finally it writes the connection's last command log at Debug level. The parameterless
 * Execute cannot be used, so callers must pass a GmasAxisCommandsModel.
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
    /// Axis Jogging Left action.
    /// </summary>
    public class AxisJoggingLeftAction : IActionBaseExt<GmasAxisCommandsModel>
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
            // The model is stored in a field that every call overwrites, so the instance always
            // acts on the most recent model passed in.
            this._toolModel = param;

            // The direct cast requires the selected target to be a GMASNetworkTargetModel; only a
            // null target or a null axis becomes NoTargetSelectedException.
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
            // Low speed divides the configured speed by ten, so a Speed of 500 jogs at 50.
            if (this._toolModel.IsLowSpeed)
            {
                speed = this._toolModel.MotionParameters.Speed / 10f;
            }
            else
            {
                // Either way the value is later passed as 0 - speed, so 500 becomes -500. Only the
                // MC_BUFFERED_MODE filter value keeps buffered mode, and any other value blends
                // low.
                speed = this._toolModel.MotionParameters.Speed;
            }
            //Calculate BufferedMode
            MC_BUFFERED_MODE_ENUM bufferedModeMode = this._toolModel.MotionParameters.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE : MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;

            // Perform the function for selected target.
            MMCSingleAxis axis = ((GMASNetworkTargetModel)this._toolModel.SelectedTarget).Axis;
            
            // Jogging: moves the axis with the specified velocity.
            axis.MoveVelocity(0 - speed, this._toolModel.MotionParameters.Acceleration, this._toolModel.MotionParameters.Deceleration,
                                    this._toolModel.MotionParameters.Jerk, this._toolModel.MotionParameters.Direction, bufferedModeMode);

            // Reached only when MoveVelocity returns without throwing; the logger is named after
            // GmasAxisCommandsModel.
            Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(GmasAxisCommandsModel));
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute()
        {
            // Always throws, because this action cannot run without a command model.
            throw new NotSupportedException();
        }
        #endregion
    }
}
