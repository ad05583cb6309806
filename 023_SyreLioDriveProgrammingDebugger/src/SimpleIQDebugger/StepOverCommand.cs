/*
 * Sends "DB##SO[0]" with a 500 ms timeout and always publishes one message: the Continue_Debug
 * text on success, or the error text on failure.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Messages;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class StepOverCommand : BaseDebugCommand
    {
        public StepOverCommand()
            : base()
        {
            // 52 is the value that ID and InternalID cast to their enums.
            _id = 52;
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
            d.Info = Properties.Resources.Continue_Debug;
            if (!Communication.SendCommandCheckErr("DB##SO[0]", out ans, out err, 500))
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
