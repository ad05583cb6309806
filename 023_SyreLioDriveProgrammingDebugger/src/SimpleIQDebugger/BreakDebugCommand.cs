/*
 * Sends "HP" to the drive with a 500 ms timeout; a message is published only when sending fails,
 * and that message carries the error text.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Messages;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class BreakDebugCommand : BaseDebugCommand
    {
        public BreakDebugCommand()
            : base()
        {
            // 56 is the value that ID and InternalID cast to their enums.
            _id = 56;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        #region Command With Answer
        private bool Command()
        {
            string ans="", err;
            if (!Communication.SendCommandCheckErr("HP", out ans, out err, 500))
            {
                //for notifcation
                DebuggerInfoMessage d = new DebuggerInfoMessage();
                d.Info = err;
                InvokeHandler(d);
                return false;
            }
            return true;
        }
        #endregion

    }
}
