/*
 * Writes the UM property to the drive as a UM= command and raises the reported device error if the
 * send fails.
 */
using Common.Logging;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SetUnitModeAction : BaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SetUnitModeAction));

        /// <summary>
        /// This is sent as decimal text, so UM 5 gives "UM=5", and it is not range-checked here.
        /// </summary>
        public int UM { get; set; }

        protected override void ExecuteInner()
        {
            log.Info("Set Unit Mode");
            string realInputValue;
            DeviceErrorMessage deviceErrorMessageType;
            var cmd = "UM=" + UM;
            // This overload also returns the device error type that RaiseError needs, and the
            // echoed value is not read.
            var res = _targetModel.SendCommandCheckErr(cmd, out realInputValue, out deviceErrorMessageType);

			if (!res)
                RaiseError(cmd, deviceErrorMessageType);
        }
    }
}
