using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using System;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Stepper absolute move. Value is PositionAbsolute, sent as "PA=" followed by the value.
    /// </summary>
    public class StepperPositionAbsoluteBeginMotionAction : StepperBeginMotionBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (StepperPositionAbsoluteBeginMotionAction));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        protected override string Command
        {
            get { return "PA="; }
        }

        protected override double Value
        {
            get { return _targetModel.PositionAbsolute; }
        }

        #endregion

        #region Methods

        protected override void ExecuteInner()
        {
            log.Info("Stepper Position Absolute Begin Motion");

            base.ExecuteInner();
        }

        #endregion
    }
}
