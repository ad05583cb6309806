/*
 * Starts the program on the drive with an "XQ" command built from the label in the first argument.
 * It publishes the Executing_Program text on success, or the error text on failure.
 */
using System;
using SyreLio.Core.Base.Strings;
using SyreLio.Communication.Base;
using SyreLio.Core.Messages;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public class StartDebugSessionCommand : BaseDebugCommand
    {
        public StartDebugSessionCommand()
            : base()
        {
            _id = 50;
        }
        public override bool InvokeCommand()
        {
            return Command();
        }

        /// <summary>
        /// _args must hold at least one string argument; unlike the other commands, this one does
        /// not check for null first.
        /// </summary>
        private bool Command()
        {
            string ans="", err;
            ICallArg label = (ICallArg)_args[0];
            string tmpStr = label.StringValue;
            string exeCmd = string.Empty;
            // Follows the same rule as DebugHelper.BuildCommand: "main()" gives "XQ##main()", and
            // a label that already contains "##" gets only "XQ".
            if (tmpStr.Contains("##"))
            {
                exeCmd = "XQ" + tmpStr;
            }
            else
            {
                exeCmd = "XQ##" + tmpStr;
            }
            DebuggerInfoMessage d = new DebuggerInfoMessage();
            // Unlike the other commands here, this one sends through SendNativeCommandCheckErr,
            // with a 500 ms timeout.
            if (!Communication.SendNativeCommandCheckErr(exeCmd, out ans, out err, 500))
            {
                d.Info = err;
                InvokeHandler(d);
                return false;
            }
            d.Info = Properties.Resources.Executing_Program;
            InvokeHandler(d);
            return true;
        }
    }
}
