/*
 * Stops the drive with checked text commands, picking them by drive family and unit mode.
 */
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class DriveStopAction : BaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveStopAction));

        protected override void ExecuteInner()
        {
            log.Info("Drive Stop");

            // SimplIQ drives in unit mode 1 get only TC=0, and every other drive gets ST instead.
            if (_targetModel.IsSimplIQDrive() && _targetModel.UnitMode == (uint) 1)
            {
                SendCommandCheckErr("TC=0");
            }
            else
            {
                SendCommandCheckErr("ST");
                // The sine tester start sends TW[80]=1, and on Gold or Plat drives this sets it
                // back to 0 after ST.
                if (_targetModel.IsGoldOrPlatDrive())
                {
                    SendCommandCheckErr("TW[80]=0");
                }
            } 
        }
    }
}
