/*
 * Cancels DS402 homing on a BaseAction drive. It writes CW=0x11F, then sets the PLC state variable
 * to 1 in unit mode 5 or to 3 in unit mode 2, and other modes get no PLC write. InHome is cleared
 * only when every command sent has passed; a failure shows its error and leaves InHome as it was.
 */
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class StopHomeDS402Action : BaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(StopHomeDS402Action));
        
        protected override void ExecuteInner()
        {
            log.Info("Stop Home DS402");
            if (!SendCommandCheckErr("CW=0x11F")) return;
            if (_targetModel.UnitMode == 5)
            {
                if (!SendCommandCheckErr(_targetModel.GetDrivePlcStateCommand() + "=1"))
                {
                    return;
                }   
            }
            else if (_targetModel.UnitMode == 2)
            {
                if (!SendCommandCheckErr(_targetModel.GetDrivePlcStateCommand() + "=3"))
                {
                    return;
                }   
            }

            _targetModel.InHome = false;
        }
    }
}
