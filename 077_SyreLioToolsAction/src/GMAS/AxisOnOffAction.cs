/*
 * Toggles power on the selected GMAS axis. After checking that a connected network target with an
 * axis is selected, it reads the target's AxisStatus. It powers the axis on when the disabled bit
 * is set and off otherwise, then logs the connection's last command. The parameterless Execute
 * always throws.
 */
using System;
using System.Diagnostics;

using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Model.MultiAxesMotion;

using Common.Logging;

namespace SyreLio.Tools.Action.GMAS
{
    /// <summary>
    /// Axis On/Off action.
    /// </summary>
    public class AxisOnOffAction : IActionBaseExt<GmasAxisMotionBaseToolModel>
    {
        #region Fields...
        /// <summary>
        /// Tool model that contains all constant and dynamic variables.
        /// </summary>
        private GmasAxisMotionBaseToolModel _toolModel;

        #endregion Fields

        #region IActionBaseExt Members

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="param">Tool model.</param>
        public  void Execute(GmasAxisMotionBaseToolModel param)
        {
            // Stored for this call only and overwritten by the next.
            this._toolModel = param;

            // The cast requires a GMASNetworkTargetModel; only a null target or a null axis
            // becomes NoTargetSelectedException.
            if (this._toolModel.SelectedTarget == null || ((GMASNetworkTargetModel)this._toolModel.SelectedTarget).Axis == null)
            {
                throw new NoTargetSelectedException();
            }

            if (!this._toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }

            // Perform the function for selected target.
            GMASNetworkTargetModel target = (GMASNetworkTargetModel)this._toolModel.SelectedTarget;

            MC_BUFFERED_MODE_ENUM bufferedModeMode;
            // Only the disabled bit decides the direction. With it set the axis is powered on, and
            // with it clear it is powered off, whatever the other status bits hold.
            if ((target.AxisStatus & (uint)MC_AXIS_STATUS_WORD_BITS.MC_DISABLED_SW) == (uint)MC_AXIS_STATUS_WORD_BITS.MC_DISABLED_SW)
            {
                // Only a GmasAxisCommandsModel carries motion parameters. Its filter gives
                // buffered mode for MC_BUFFERED_MODE and blending low otherwise, while any other
                // tool model powers on with blending low.
                if (this._toolModel is GmasAxisCommandsModel)
                {
                    // Calculate BufferedMode.
                    bufferedModeMode = (this._toolModel as GmasAxisCommandsModel).MotionParameters.BufferedMode == MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE ? MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE : MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
                    target.Axis.PowerOn(bufferedModeMode);
                }
                else
                {
                    target.Axis.PowerOn(MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);
                }
            }
            else
            {
                // Calculate BufferedMode.
                bufferedModeMode = MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE;
                // Power off always uses buffered mode, independent of the motion parameters.
                target.Axis.PowerOff(bufferedModeMode);
            }
            // Logged only when PowerOn or PowerOff returns without throwing.
            Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(GmasAxisCommandsModel));
            log.Debug(MMCConnection.GetLastCommandLog(target.Axis.ConnectionHandle));
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
