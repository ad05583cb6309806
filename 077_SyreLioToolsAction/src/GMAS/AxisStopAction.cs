/*
 * Stops the selected single axis with the stop deceleration from a commands model, using aborting
 * buffered mode so the stop supersedes motion in progress, then logs the last command sent. A
 * status model passes the checks but issues no stop.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisStopAction : IActionBaseExt<GmasAxisMotionBaseToolModel>
    {
        private GmasAxisMotionBaseToolModel _toolModel;
        #region IActionBaseExt<GmasAxisMotionBaseToolModel> Members

        public void Execute(GmasAxisMotionBaseToolModel param)
        {
            _toolModel = param;
            // The axis check runs before the connection check, so a target without an axis is
            // reported as not selected even when it is offline.
            if (_toolModel.SelectedTarget == null || (_toolModel.SelectedTarget as GMASNetworkTargetModel).Axis == null)
            {
                throw new NoTargetSelectedException();
            }
            if (!_toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }

            // Only a commands model supplies the deceleration; any other model returns without
            // sending a command.
            if (_toolModel is GmasAxisCommandsModel)
            {
                var mmcAxis = (_toolModel.SelectedTarget as GMASNetworkTargetModel).Axis;
                mmcAxis.Stop(
                    (_toolModel as GmasAxisCommandsModel).MotionParameters.StopDeceleration,
                    MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);
                var log = LogManager.GetLogger(typeof (AxisStopAction));
                log.Debug(((MMCAxis) mmcAxis).ConnectionHandle.GetLastCommandLog());
            }
        }

        /// <summary>
        /// The parameterless overload is empty; stopping needs a tool model.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
