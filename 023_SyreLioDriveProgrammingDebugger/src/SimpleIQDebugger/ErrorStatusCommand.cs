/*
 * Requests the error status with "DB##ES[0]" and stores the raw answer string as Result; on
 * failure it returns false, publishes nothing and leaves the earlier Result in place.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class ErrorStatusCommand : BaseDebugCommand
    {
        public ErrorStatusCommand()
            : base()
        {
            _id = 3;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        #region Command With Answer
        /// <summary>
        /// Result is not parsed here; ERROR_STATUS.LoadFromString can read this 12-character form.
        /// </summary>
        private bool Command()
        {
            string ans, err;
            string cmdstr = "DB##ES[0]";
            if (!Communication.SendCommandCheckErr(cmdstr, out ans, out err, 500))
            {
                return false;
            }
            ReturnValue retVal = new ReturnValue();
            retVal.TypeofArg = ans.GetType();
            retVal.RetValue = ans;
            _res = retVal;
            return true;
        }
        #endregion

    }
}
