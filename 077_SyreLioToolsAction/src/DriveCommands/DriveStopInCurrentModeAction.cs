/*
 * Sends TC=0, and sends ST only when TC=0 succeeds.
 */
namespace SyreLio.Tools.Action.DriveCommands
{
    public class DriveStopInCurrentModeAction : BaseAction
    {
        protected override void ExecuteInner()
        {
                if (SendCommandCheckErr("TC=0"))
                {
                    SendCommandCheckErr("ST");

                }
        }
    }
}
