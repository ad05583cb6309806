namespace SyreLio.Core.Messages
{
    /// <summary>
    /// A text from the drive debugger, e.g. the result of a debug command.
    /// </summary>
    public class DebuggerInfoMessage : BaseMessage
    {
        public DebuggerInfoMessage()
            : base(MessageType.DebuggerInfo)
        {
        }

        public string Info { get; set; }

        public override string PrintMessage()
        {
            return Info ?? string.Empty;
        }
    }

    /// <summary>
    /// Tells the editors that the drive cleared all its breakpoints.
    /// </summary>
    public class RemoveDebuggerBreakPointsMessage : BaseMessage
    {
        public RemoveDebuggerBreakPointsMessage()
            : base(MessageType.RemoveDebuggerBreakPoints)
        {
        }
    }

    /// <summary>
    /// How the program on the drive stopped: 0 completed, 1 breakpoint, 2 user, 3 runtime error
    /// (ErrorCode, ErrorDescription), 4 invalid start PC.
    /// </summary>
    public class DebuggerMachineStatusMessage : BaseMessage
    {
        public DebuggerMachineStatusMessage(int status = 0, int errorCode = 0)
            : base(MessageType.DebuggerMachineStatus)
        {
            Status = status;
            ErrorCode = errorCode;
        }

        public int Status { get; set; }

        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the text of ErrorCode; the output shows it instead of the number.
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Gets or sets the program file the status belongs to.
        /// </summary>
        public string Path { get; set; }

        public override string PrintMessage()
        {
            switch (Status)
            {
                case 0:
                    return Properties.Resources.DebuggerMachineStatusMessage_status0;
                case 1:
                    return Properties.Resources.DebuggerMachineStatusMessage_status1;
                case 2:
                    return Properties.Resources.DebuggerMachineStatusMessage_status2;
                case 3:
                    string detail = string.IsNullOrEmpty(ErrorDescription) ? ErrorCode.ToString() : ErrorDescription;
                    return string.Format("{0}: {1}", Properties.Resources.DebuggerMachineStatusMessage_status3, detail);
                case 4:
                    return Properties.Resources.DebuggerMachineStatusMessage_status4;
                default:
                    return Name;
            }
        }
    }

    /// <summary>
    /// Adds a variable to, or removes it from, the debugger's watch list.
    /// </summary>
    public class DebuggerVariableManage : BaseMessage
    {
        public DebuggerVariableManage()
            : base(MessageType.DebuggerVariableManage)
        {
        }

        public string VarName { get; set; }

        public bool HexView { get; set; }

        /// <summary>
        /// Gets or sets true to add the variable, false to remove it.
        /// </summary>
        public bool AddVariable { get; set; }

        public override string PrintMessage()
        {
            return string.Format("{0}: {1}", AddVariable ? Properties.Resources.DebuggerVariableManagePrintMessageAdd : Properties.Resources.DebuggerVariableManagePrintMessageRemove, VarName);
        }
    }

    /// <summary>
    /// The value of a variable read from the drive, for the watch list or an editor tooltip.
    /// </summary>
    public class DebuggerVariableWatch : BaseMessage
    {
        public DebuggerVariableWatch()
            : base(MessageType.TargetVariableWatch)
        {
        }

        public string VarName { get; set; }

        public string Value { get; set; }

        public bool ShowHex { get; set; }

        /// <summary>
        /// Gets or sets the program file the variable was read for.
        /// </summary>
        public string Path { get; set; }

        public override string PrintMessage()
        {
            return string.Format("{0} = {1}", VarName, Value);
        }
    }
}
