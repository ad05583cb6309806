/*
 * Requests the machine state with "DB##MS" and a 2500 ms timeout, and returns one small number in
 * Result taken from the last character of the answer.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class MachineStatusCommand : BaseDebugCommand
    {
        public MachineStatusCommand()
            : base()
        {
            _id = 0;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        #region Command With Answer
        private bool Command()
        {
            string ans="", err;
            if (!Communication.SendCommandCheckErr("DB##MS", out ans, out err, 2500))
            {
                return false;
            }
            // Only the final character is read as a hex digit. When bit 8 is set, just the low
            // three bits are kept, so "B" (11) gives 3 while "5" stays 5.
            char[] carr= new char[1];
            carr[0] = ans[ans.Length - 1];
            ushort tint = StringHelper.ParseHexUint16(new string(carr));
            if ((tint & 8) != 0)
                tint=(ushort)(tint & 7);
            ReturnValue retVal = new ReturnValue();
            retVal.TypeofArg = tint.GetType();
            retVal.RetValue = tint;
            _res = retVal;
            return true;
        }        
        #endregion
    }
}
