using System;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class VelocityJoggingRightStartAction : VelocityJoggingBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (VelocityJoggingRightStartAction));

        #endregion

        #region Methods

        /// <summary>
        /// Jogs at PTPProfilerSpeed as given, with no sign change.
        /// </summary>
        protected override void ExecuteInner()
        {
            log.Info("Velocity Jogging Right Start");

            RunJogingBgVelocity("JV=" + _targetModel.PTPProfilerSpeed);
        }
        #endregion
    }
}
