/*
 * Debugger commands that each turn their call arguments into a text request for the drive, send it
 * over the shared Communication channel and report the outcome as messages. Each class tags itself
 * with a DebugCommandID in its constructor, and InvokeCommand just forwards to a private Command
 * method. Arguments arrive in _args as ICallArg values, with the line number at index 0 and the
 * program address at index 1 for the breakpoint commands. Both _args and Communication therefore
 * have to be assigned before InvokeCommand is called. Results flow back through InvokeHandler,
 * mostly as a DebuggerInfoMessage holding either a confirmation or the result text returned by
 * SendCommandCheckErr.
 */
using System;
using System.Linq;
using System.Timers;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Messages;
using Common.Logging;
using SyreLio.DriveProgramming.Debugger.Properties;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    #region Breakpoint

    /// <summary>
    /// Sets a breakpoint on the drive at a program address; the source line number only feeds the
    /// log entry and the user message.
    /// </summary>
    public class AddBreakPointCommand : BaseDebugCommand
    {
        #region Constructors
        
        public AddBreakPointCommand()
        {
            _id = (int)DebugCommandID.ADD_BREAKPOINT_COMMAND;
        }

        #endregion

        #region Fields
        
        /// <summary>
        /// Shared by all instances and used only for the debug trace of each breakpoint request.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(AddBreakPointCommand));

        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            // The argument order is fixed: index 0 is the line number and index 1 is the address.
            ICallArg line = (ICallArg) _args[0];
            int iLinenum = line.IntValue;
            ICallArg adr = (ICallArg)_args[1];
            uint iAdr = (uint) adr.ArgValue;
            
            DebuggerInfoMessage msg = new DebuggerInfoMessage();
            string strResponse = "";
            string strResult = "";
            string strCommand = "";
            
            // The address is written in decimal, so address 256 gives the request "DB##BP=256".
            strCommand = "DB##BP=" + iAdr.ToString();
            
            log.Debug(string.Format("AddBreakPointCommand line={0}, cmd='{1}'", iLinenum, strCommand));
            // Without a communication channel nothing is sent and no message is raised, so the
            // caller sees only false.
            if (Communication != null)
            {
                // A failed send produces a message that names the line, advises a rebuild and
                // appends the drive's result text, and the method then returns false.
                if (Communication.SendCommandCheckErr(strCommand, out strResponse, out strResult, 500) == false)
                {
                    msg.Info = Resources.Breakpoint_could_not_be_set + iLinenum + Resources.Program_on_drive_may_be_mismatch + Resources.Please_execute_Build + strResult;
                    InvokeHandler(msg);
                    return false;
                }
                // On success the confirmation names both the line and the address.
                msg.Info = Resources.Set_breakpoint_on_line + iLinenum.ToString() + Resources.address + iAdr.ToString();
                InvokeHandler(msg);

                return true;
            }
            else
            {
                return false;
            }
        }
        
        #endregion
    }

    /// <summary>
    /// Sets a breakpoint at the given address and then issues a go command over the same channel.
    /// </summary>
    public class RunToCursorCommand : BaseDebugCommand
    {
        #region Constructors
        
        public RunToCursorCommand()
        {
            _id = (int)DebugCommandID.RUN_TO_CURSOR_COMMAND;
        }

        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            ICallArg line = (ICallArg) _args[0];
            int iLinenum = line.IntValue;
            ICallArg adr = (ICallArg)_args[1];
            uint iAdr = (uint) adr.ArgValue;
            
            DebuggerInfoMessage msg = new DebuggerInfoMessage();
            string strResponse = "";
            string strResult = "";
            string strCommand = "";
            
            // Sends the same breakpoint request text as AddBreakPointCommand.
            strCommand = "DB##BP=" + iAdr.ToString();
            if  (Communication.SendCommandCheckErr(strCommand, out strResponse, out strResult, 500) == false)
            {
                msg.Info = strResult;
                InvokeHandler(msg);
                return false;
            }
            msg.Info = "Run to line " + (iLinenum + 1).ToString() + Resources.address + iAdr.ToString();
            InvokeHandler(msg);
            
            // A fresh GoCommand shares this command's Communication and its result becomes this
            // command's result; it is reached only after the breakpoint request succeeded.
            GoCommand goCmd = new GoCommand();
            goCmd.Communication = Communication;
            return goCmd.InvokeCommand();
        }
        
        #endregion
    }
    
    /// <summary>
    /// Clears the drive breakpoint at one address by sending "DB##BC=" followed by the decimal
    /// address; the line number only feeds the message.
    /// </summary>
    public class RemBreakPointCommand : BaseDebugCommand
    {
        #region Constructors
        
        public RemBreakPointCommand()
        {
            _id = (int)DebugCommandID.REM_BREAKPOINT_COMMAND;
        }

        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            ICallArg line = (ICallArg)_args[0];
            int iLinenum = line.IntValue;
            
            ICallArg adr = (ICallArg)_args[1];
            uint iAdr = (uint)adr.ArgValue;


            DebuggerInfoMessage msg = new DebuggerInfoMessage();
            string strResponse = "";
            string strResult = "";
            string strCommand = "";
            strCommand = "DB##BC=" + iAdr.ToString();
            // On failure the drive's result text is passed on unchanged as the message.
            if (Communication.SendCommandCheckErr(strCommand, out strResponse, out strResult, 500) == false)
            {
                msg.Info = strResult;

                InvokeHandler(msg);
                return false;
            }
            msg.Info = Resources.Remove_breakpoint_from_line + iLinenum.ToString() + Resources.address + iAdr.ToString();
            InvokeHandler(msg);

            return true;
        }
        
        #endregion
    }
    
    /// <summary>
    /// Clears all breakpoints on the drive, then tells listeners to drop their own breakpoint
    /// markers.
    /// </summary>
    public class RemAllBreakPointsCommand : BaseDebugCommand
    {
        #region Constructors
        
        public RemAllBreakPointsCommand()
        {
            _id = (int)DebugCommandID.REM_ALL_BREAKPOINTS;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            DebuggerInfoMessage msg = new DebuggerInfoMessage();
            string strResponse = "";
            string strResult = "";
            string strCommand = "";
            
            // The request text comes from DebugHelper.BuildCommand with no arguments instead of
            // being spelled out here.
            strCommand = DebugHelper.BuildCommand(DebugCommandID.REM_ALL_BREAKPOINTS, null);
            if (Communication.SendCommandCheckErr(strCommand, out strResponse, out strResult, 500) == false)
            {
                msg.Info = strResult;
                InvokeHandler(msg);
                return false;
            }
            msg.Info = Resources.Clear_breakpoints;
            InvokeHandler(msg);

            // Raised only after a successful send, so displayed breakpoints are cleared only when
            // the drive accepted the request.
            RemoveDebuggerBreakPointsMessage removeMsg = new RemoveDebuggerBreakPointsMessage();
            InvokeHandler(removeMsg);

            return true;
        }
        
        #endregion
    }
    
    #endregion
    
    #region Variable

    public class ViewVariableCommand : BaseDebugCommand
    {
        #region Constructors
        
        public ViewVariableCommand()
        {
            _id = (int)DebugCommandID.VIEW_VARIABLE;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            return true;
        }
        
        #endregion
    }
    
    public class AddWathVariableCommand : BaseDebugCommand
    {
        #region Constructors
        
        public AddWathVariableCommand()
        {
            _id = (int)DebugCommandID.WATCH_VARIABLE;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            return true;
        }
        
        #endregion
    }
    
    public class RemWathVariableCommand : BaseDebugCommand
    {
        #region Constructors
        
        public RemWathVariableCommand()
        {
            _id = (int)DebugCommandID.REM_WATCH_VARIABLE;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            return true;
        }
        
        #endregion
    }
    
    #endregion

    #region Attach

    public class AttachToProccessCommand : BaseDebugCommand
    {
        #region Constructors
        
        public AttachToProccessCommand()
        {
            _id = (int)DebugCommandID.ATTACH_TO_PROCCESS;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            return true;
        }
        
        #endregion
    }
    
    public class DettachFromProccessCommand : BaseDebugCommand
    {
        #region Constructors
        
        public DettachFromProccessCommand()
        {
            _id = (int)DebugCommandID.DETACH_FROM_PROCCESS;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            return true;
        }
        
        #endregion
    }
    
        /// <summary>
        /// Starts a program on the drive from an entry point, falling back to main() when no
        /// argument is given.
        /// </summary>
        public class ExecuteCommand : BaseDebugCommand
    {
        #region Constructors
        
        public ExecuteCommand()
        {
            _id = (int)DebugCommandID.EXEQUTE_COMMAND;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            string program = string.Empty;

            // With no argument list or a null first entry, the entry point becomes "main()", which
            // is also the name shown in the success message.
            if (_args == null || _args[0] == null)
                program = "main()";
            else
            {
                ICallArg entry = (ICallArg)_args[0];
                program = entry.StringValue;
            }
            
            DebuggerInfoMessage msg = new DebuggerInfoMessage();
            string strResponse = "";
            string strResult = "";
            string strCommand;
            if (program.Contains("##"))
                strCommand = "XQ" + program;
            else
                strCommand = "XQ##" + program;

            // The request that is sent is built by DebugHelper.BuildCommand2 from the command ID
            // and the raw _args.
            strCommand = DebugHelper.BuildCommand2(DebugCommandID.EXEQUTE_COMMAND, _args);
            if (Communication.SendCommandCheckErr(strCommand, out strResponse, out strResult, 500) == false)
            {
                msg.Info = strResult;
                InvokeHandler(msg);
                return false;
            }
            // The message names the entry point taken either from the argument or from the main()
            // default.
            msg.Info = Resources.Program_started_from_the + program + Resources.Entry_point;
            InvokeHandler(msg);

            return true;
        }
        
        #endregion
    }
    
    #endregion
    #region SetWatchVarValCommand

    /// <summary>
    /// Assigns a value to a named variable on the drive by sending a plain assignment text.
    /// </summary>
    public class SetWatchVarValCommand : BaseDebugCommand
    {
        #region Constructors
        
        public SetWatchVarValCommand()
        {
            _id = (int)DebugCommandID.SET_WATCH_VARIABLE_VALUE;
        }
        
        #endregion
        
        #region Methods
        
        public override bool InvokeCommand()
        {
            return Command();
        }
        
        private bool Command()
        {
            DebuggerInfoMessage msg = new DebuggerInfoMessage();
            // Index 0 holds the variable name and index 1 the new value; each is formatted through
            // its ArgValue.
            ICallArg varName = (ICallArg)_args[0];
            ICallArg varVal = (ICallArg)_args[1];
            string strResponse = "";
            string strResult = "";
            string strCommand;

            // The request has no prefix: name X and value 5 produce "X=5".
            strCommand = string.Format("{0}={1}",varName.ArgValue,varVal.ArgValue); 
            if (Communication.SendCommandCheckErr(strCommand, out strResponse, out strResult, 500) == false)
            {
                msg.Info = strResult;
                InvokeHandler(msg);
                return false;
            }
            // The confirmation quotes the value after the resource text, for example X='5'.
            msg.Info = string.Format("{0}, {1}='{2}'", Resources.Watch_Variable_Set, varName.ArgValue, varVal.ArgValue);
            InvokeHandler(msg);

            return true;
        }
        
        #endregion
    }
    #endregion
}
