/*
 * Builds the text command strings sent to the drive for debug command IDs and logs any ID that has
 * no string form.
 */
using System;
using System.Collections.Generic;
using Common.Logging;

namespace SyreLio.DriveProgramming.Debugger
{
    public class DebugHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DebugHelper));

        /// <summary>
        /// Build the string command 
        /// </summary>
        /// <param name="id">Debug command ID</param>
        /// <returns>Command string</returns>
        public static string BuildCommand(DebugCommandID id, ICallArg[] args)
        {
            string retVal = string.Empty;
            switch (id)
            {
                case DebugCommandID.REM_ALL_BREAKPOINTS:
                    {
                        retVal = "DB##BC";
                        break;
                    }
                case DebugCommandID.EXEQUTE_COMMAND:
                    {
                        string cstr = string.Empty;
                        // A null array or a null first element falls back to "main()"; the first
                        // argument must be declared as a string, or StringValue throws.
                        if (args == null || args[0]==null)
                        {
                            cstr = "main()";
                        }
                        else
                        {
                            ICallArg callArg = args[0];
                            cstr = callArg.StringValue;
                        }
                        // A label that already contains "##" gets only "XQ" in front, so "##foo"
                        // gives "XQ##foo" while "foo()" gives "XQ##foo()".
                        if (cstr.Contains("##"))
                        {
                            retVal = "XQ" + cstr; 
                        }
                        else
                        {
                            retVal = "XQ##" + cstr; 
                        }
                        break;
                    }
                default: log.Error(string.Format("Command not implemented -> {0}",id));
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Converts a command's ArrayList of arguments into the array that BuildCommand takes;
        /// items that are not ICallArg become null, and an empty list becomes a null array, which
        /// selects "main()".
        /// </summary>
        internal static string BuildCommand2(DebugCommandID debugCommandID, System.Collections.ArrayList args)
        {
            ICallArg[] cArgs = null;
            if (args != null && args.Count>0)
            {
                List<ICallArg> t = new List<ICallArg>();
                foreach (object item in args)
	            {
                    t.Add(item as ICallArg);
	            }
                cArgs = t.ToArray();
            }
            return BuildCommand(debugCommandID, cArgs);
        }
    }
}
