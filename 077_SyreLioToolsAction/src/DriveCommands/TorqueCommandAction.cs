using System;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Enables the motor and then applies the model's torque command. The torque is skipped if the
    /// enable fails.
    /// </summary>
    public class TorqueCommandAction : BaseAction
    {
        #region Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (TorqueCommandAction));

        #endregion

        #region Methods

        protected override void ExecuteInner()
        {
            log.Info("Torque Command");

            bool success = SendCommandCheckErr("MO=1");
            if (!success)
            {
                return;
            }

            SendCommandCheckErr("TC=" + StringHelper.ToString(_targetModel.TorqueCommand));
        }

        #endregion
    }
}
