using System;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Sends KR to stop repetitive motion. The result is not checked because nothing follows it.
    /// </summary>
    public class StopRepetitiveAction : BaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (StopRepetitiveAction));

        #endregion

        #region Methods

        protected override void ExecuteInner()
        {
            log.Info("Stop Repetitive");

            
                SendCommandCheckErr("KR");
            
        }

        #endregion
    }
}
