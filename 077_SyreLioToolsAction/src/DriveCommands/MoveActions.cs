using System;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Shared sequence for servo point-to-point moves: reset, enable, set target, optional
    /// repetitive setup, then begin. Each step stops the sequence on failure, so the motion is
    /// never started after a rejected setup command.
    /// </summary>
    public abstract class BeginMotionBaseAction : BaseAction
    {
        #region Constants

        /// <summary>
        /// The TIMEOUT.
        /// </summary>
        private readonly int TIMEOUT = 500;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        public abstract string Command
        { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the inner.
        /// </summary>
        protected override void ExecuteInner()
        {
            // SimpleIQ is switched off before enabling, so MO=1 always starts from a fresh enable.
            if (_targetModel.ProductFamily == DriveHardwareType.SimpleIQ && !SendCommandCheckErr("MO=0"))
            {
                return;
            }
            if (_targetModel.ProductFamily == DriveHardwareType.Copley && !SendCommandCheckErr("FS=0"))
            {
                return;
            }

            if (!SendCommandCheckErr("MO=1"))
            {
                return;
            }

            if (!SendCommandCheckErr(Command))
            {
                return;
            }
            // Repetitive parameters are sent only to drives that are not script or TCP/IP targets,
            // have an NG drive type, and run firmware newer than the version shown.
            if (_targetModel.TargetType != TargetType.GenericScriptTarget && _targetModel.TargetType != TargetType.TCP_IPTarget &&
                _targetModel.NGDriveType!= HardwareType.None 
                && _targetModel.FirmwareMainVersion > new Version("01.01.04.60"))
            {
                if (!SendCommandCheckErr(string.Format("MR[1]={0}", _targetModel.RepetitiveMode)))
                {
                    return;
                }
                // Mode 2 also needs the two end positions, which are written to MR[3] and MR[4].
                if (_targetModel.RepetitiveMode == 2) //Position Move
                {
                    if (!SendCommandCheckErr(string.Format("MR[3]={0}", _targetModel.MR_PositionAbsolute1)))
                    {
                        return;
                    }
                    if (!SendCommandCheckErr(string.Format("MR[4]={0}", _targetModel.MR_PositionAbsolute2)))
                    {
                        return;
                    }
                }
            }
            // The result is ignored on purpose, because the reply to BG can time out.
            SendCommandCheckErr("BG"); //not check repond (oscilloscope timeout)
        }
        #endregion
    }

    /// <summary>
    /// The distance is sent with a leading minus sign. A negative PositionRelative would therefore
    /// produce "PR=--n".
    /// </summary>
    public class PositionRelativeLeftBeginMotionAction : BeginMotionBaseAction
    {
        #region Fields

        /// <summary>
        /// The COMMAND.
        /// </summary>
        private readonly string COMMAND = "PR=-{0}";

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof(PositionRelativeLeftBeginMotionAction));

        #endregion


        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        public override string Command
        {
            get { return string.Format(COMMAND, _targetModel.PositionRelative); }
        }

        #endregion

        #region Methods

        protected override void ExecuteInner()
        {
            log.Info("Position Relative Left Begin Motion");

            base.ExecuteInner();
        }
        #endregion
    }

    /// <summary>
    /// Same as the left move, but the relative distance keeps its own sign.
    /// </summary>
    public class PositionRelativeRightBeginMotionAction : BeginMotionBaseAction
    {
        #region Fields

        /// <summary>
        /// The COMMAND.
        /// </summary>
        private readonly string COMMAND = "PR={0}";

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof(PositionRelativeRightBeginMotionAction));

        #endregion


        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        public override string Command
        {
            get { return string.Format(COMMAND, _targetModel.PositionRelative); }
        }

        #endregion

        #region Methods

        protected override void ExecuteInner()
        {
            log.Info("Position Relative Right Begin Motion");

            base.ExecuteInner();
        }
        #endregion
    }

    /// <summary>
    /// Moves to PositionAbsolute through the shared begin-motion sequence.
    /// </summary>
    public class PositionAbsoluteBeginMotionAction : BeginMotionBaseAction
    {
        #region Fields

        /// <summary>
        /// The COMMAND.
        /// </summary>
        private readonly string COMMAND = "PA={0}";

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (PositionAbsoluteBeginMotionAction));

        #endregion


        #region Properties

        /// <summary>
        /// Gets the Command.
        /// </summary>
        public override string Command
        {
            get { return string.Format(COMMAND, _targetModel.PositionAbsolute); }
        }

        #endregion

        #region Methods

        protected override void ExecuteInner()
        {
            log.Info("Position Absolute Begin Motion");

            base.ExecuteInner();
        }
        #endregion
    }
}
