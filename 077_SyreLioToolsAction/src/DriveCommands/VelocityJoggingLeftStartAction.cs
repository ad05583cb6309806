using System;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class VelocityJoggingLeftStartAction : VelocityJoggingBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (VelocityJoggingLeftStartAction));

        #endregion

        #region Methods

        /// <summary>
        /// The speed is negated, so a negative PTPProfilerSpeed jogs in the other direction.
        /// </summary>
        protected override void ExecuteInner()
        {
            log.Info("Velocity Jogging Left Start");

            RunJogingBgVelocity("JV=" + -1 * _targetModel.PTPProfilerSpeed);
        }
        #endregion
    }
}
