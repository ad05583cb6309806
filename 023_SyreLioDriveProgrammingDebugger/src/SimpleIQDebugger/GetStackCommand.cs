/*
 * Reads the program stack from the drive in batches of at most eight entries and returns them as a
 * List of STACK_ENTRY in Result. It needs exactly one argument, whose value is a PROGRAM_STATUS;
 * its StackPointer gives the number of entries to read. Each batch request names a start and end
 * index, and each returned entry occupies 16 characters of the answer.
 */
using System;
using System.Collections.Generic;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class GetStackCommand : BaseDebugCommand
    {
        public GetStackCommand()
            : base()
        {
            _id = 2;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        #region Command With Answer
        private bool Command()
        {
            List<STACK_ENTRY> stackEntries = new List<STACK_ENTRY>();
            STACK_ENTRY stackEntry = null;
            string t = "", err;
            int i = 0, j = 0, cnt = 0, k=0;
            int maxBytesReceived = 8;
            string cmdstr = "";
            // Requires exactly one argument, and its value must be a PROGRAM_STATUS or the cast
            // below throws.
            if (_args == null || _args.Count != 1)
                return false;
            ICallArg a = (ICallArg)_args[0];
            PROGRAM_STATUS programStatus = (PROGRAM_STATUS)a.ArgValue;
            // A stack pointer of 0 returns false, so an empty stack never yields a Result.
            if (programStatus.StackPointer <= 0)
                return false;
            // With StackPointer 20, the requests cover 0–8, 8–16 and 16–20, which gives 8, 8 and 4
            // entries.
            while (k < programStatus.StackPointer)
            {
                cnt = Math.Min(programStatus.StackPointer - k, maxBytesReceived);
                cmdstr = "DB##GS[0]=" + StringHelper.ToString(k) + "," + StringHelper.ToString(k + cnt);
                if (!Communication.SendCommandCheckErr(cmdstr, out t, out err, 500))
                {
                    return false;
                }
                // Each entry reads 16 characters, so cnt*16 characters are required.
                if (t.Length < cnt * 16)
                {
                    return false;
                }
                k += cnt;
                // Only the first cnt*16 characters are parsed; extra characters in the answer are
                // ignored.
                for (i = 0; i < cnt; i++)
                {
                    stackEntry = new STACK_ENTRY();
                    if (!stackEntry.LoadFromString(t.Substring(i * 16, 16)))
                    {
                        return false;
                    }
                    stackEntries.Add(stackEntry);
                }
            }
            ReturnValue retVal = new ReturnValue();
            retVal.TypeofArg = stackEntries.GetType();
            retVal.RetValue = stackEntries;
            _res = retVal;
            return true;
        }
        #endregion
    }
}
