/*
 * Sends "KL" with a 500 ms timeout and always publishes one message: the Terminate_Program text on
 * success, or the error text on failure.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Messages;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class StopDebugSessionCommand : BaseDebugCommand
    {
        public StopDebugSessionCommand()
            : base()
        {
            // 51 is the value that ID and InternalID cast to their enums.
            _id = 51;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        #region Command With Answer
        private bool Command()
        {
            string ans="", err;
            DebuggerInfoMessage d = new DebuggerInfoMessage();
            d.Info = Properties.Resources.Terminate_Program;
            if (!Communication.SendCommandCheckErr("KL", out ans, out err, 500))
            {
                d.Info = err;
                InvokeHandler(d);
                return false;
            }
            InvokeHandler(d);
            return true;
        }
        #endregion
    }
}
