using System.Threading;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class HomeDS402Action : BaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HomeDS402Action));
        
        protected override void ExecuteInner()
        {
            log.Info("Home DS402");            
            // This requests PLC state 6 and then polls up to 20 times, 100 ms apart, until the
            // drive reports 6. The loop ends on 6, on a failed read or after about 2 s.
            if (!SendCommandCheckErr(_targetModel.GetDrivePlcStateCommand() + "=6")) return;
            int state = 0;
            string respond;
            for (int i = 0; i < 20 && state != 6; i++)
            {
                if (!SendCommandCheckErr(_targetModel.GetDrivePlcStateCommand(), out respond))
                    break;
                
                int.TryParse(respond, out state);
                if (state != 6) Thread.Sleep(100);
            }
            if (state != 6) return;
            
            // CW=31 is sent only after CW=15 succeeds, and InHome is set only after both have
            // succeeded.
            if (!SendCommandCheckErr("CW=15")) return;
            
            if (!SendCommandCheckErr("CW=31")) return;
            _targetModel.InHome = true;
        }

       
    }
}
