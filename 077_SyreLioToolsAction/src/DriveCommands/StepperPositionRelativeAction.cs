using System;
using Common.Logging;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Relative Left on stepper motor
    /// </summary>
    public class StepperRelativeLeftBeginMotionAction : StepperBeginMotionBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof(StepperRelativeLeftBeginMotionAction));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        protected override string Command
        {
            get { return "PR=-"; }
        }

        protected override double Value
        {
            get { return _targetModel.PositionRelative; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Before the relative move, the absolute target is set to the position read back from
        /// DV[3]. The raw reply is sent unchanged.
        /// </summary>
        protected override void ExecuteInner()
        {
            log.Info("Stepper Relative Left Begin Motion");

            //update DV[3] according to the Drive
            string output = "";
            // The move is abandoned if the read fails, so a stale target is never loaded.
            if (!SendCommandCheckErr("DV[3]", out output))
            {
                return;
            }

            if (!SendCommandCheckErr("PA=" + output))
            {
                return;
            }

            base.ExecuteInner();
        }

        #endregion
    }

    /// <summary>
    /// Relative Right on stepper motor
    /// </summary>
    public class StepperRelativeRightBeginMotionAction : StepperBeginMotionBaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof(StepperRelativeRightBeginMotionAction));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        protected override string Command
        {
            get { return "PR="; }
        }

        protected override double Value
        {
            get { return _targetModel.PositionRelative; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resyncs the absolute target from DV[3] before the move, as the left move does.
        /// </summary>
        protected override void ExecuteInner()
        {
            log.Info("Stepper Relative Right Begin Motion");

            //update DV[3] according to the Drive
            string output = "";
            if (!SendCommandCheckErr("DV[3]", out output))
            {
                return;
            }

            if (!SendCommandCheckErr("PA=" + output))
            {
                return;
            }

            base.ExecuteInner();
        }

        #endregion
    }
}
