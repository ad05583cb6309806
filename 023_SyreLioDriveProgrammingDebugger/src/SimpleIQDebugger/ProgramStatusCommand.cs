/*
 * Requests program status with "DB##PS[n]", where n is the single Int32 argument, and stores the
 * raw answer string as Result.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class ProgramStatusCommand : BaseDebugCommand
    {
        public ProgramStatusCommand()
            : base()
        {
            _id = 1;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        #region Command With Answer
        private bool Command()
        {
            string ans="", err;
            // Exactly one argument is required and it must be declared Int32, or IntValue throws
            // FormatException.
            if (_args == null || _args.Count != 1)
                return false;
            ICallArg a = (ICallArg)_args[0];
            string cmdStr="DB##PS["+StringHelper.ToString(a.IntValue)+"]";
            if (!Communication.SendCommandCheckErr(cmdStr, out ans, out err, 2500))
            {
                return false;
            }
            ReturnValue retVal = new ReturnValue();
            retVal.TypeofArg = ans.GetType();
            // Result is the unparsed string; PROGRAM_STATUS.LoadFromString reads the 20-character
            // form.
            retVal.RetValue = ans;
            _res = retVal;
            return true;
        }
        #endregion

    }
}
