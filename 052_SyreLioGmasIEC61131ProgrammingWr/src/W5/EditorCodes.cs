namespace SyreLio.GmasIEC61131Programming.Wrappers.W5
{
    /// <summary>
    /// Breakpoint states passed to Edit.SetBkpEx by the IL editor: 1 and 3 are active
    /// breakpoints and tracepoints, 2 and 4 their disabled forms (as in every editor).
    /// </summary>
    public enum BreakPointState : uint
    {
        ON = 1,
        OFF = 2,
        TRACE = 3,
        TRACEDISABLED = 4
    }

    /// <summary>
    /// The same states as used by the ST editor.
    /// </summary>
    public enum BkpConsts : uint
    {
        TCPBT_BREAKPOINT = BreakPointState.ON,
        TCPBT_DISABLED_B = BreakPointState.OFF,
        TCPBT_TRACEPOINT = BreakPointState.TRACE,
        TCPBT_DISABLED_T = BreakPointState.TRACEDISABLED
    }

    /// <summary>
    /// The same states as used by the FBD editor; the *Enabled values are the active ones.
    /// </summary>
    public enum BkpType : uint
    {
        IsBreakpointEnabled = BreakPointState.ON,
        IsBreakpoint = BreakPointState.OFF,
        IsTracepointEnabled = BreakPointState.TRACE,
        IsTracepoint = BreakPointState.TRACEDISABLED
    }

    /// <summary>
    /// Values of the editor infos set with Edit.SetInfos, such as the ST line numbers.
    /// </summary>
    public enum INFO_MODE
    {
        SHOW = 1
    }

    /// <summary>
    /// Filters of the variables dictionary (EditTL.SetFilter), from the TLFILTER_ bits.
    /// </summary>
    public enum ECategory : uint
    {
        StructvariableOnly = EditTL.TLFILTER_ONLYSTRUCTURE,
        GlobalOnly = EditTL.TLFILTER_ONLYGLOBAL
    }

    /// <summary>
    /// Codes of the project database events (the WParam of a DatabaseEventArgs): the high word
    /// is the object class (2 for programs and blocks), the low word what happened.
    /// </summary>
    public static class DatabaseEvent
    {
        public const uint ObjectCreated = 0x20001;
        public const uint ObjectDestroyed = 0x20002;
        public const uint ObjectFixed = 0x20003;
        public const uint ObjectRetained = 0x20004;
        public const uint FunctionBlockCRCChanged = 0x2000A;
    }

    /// <summary>
    /// Window messages and styles used where only this namespace is imported; the values are
    /// those of WinAPI.Const.
    /// </summary>
    public enum WM
    {
        COMMAND = WinAPI.Const.WM_COMMAND
    }

    public enum WindowStyles : uint
    {
        WS_CHILD = WinAPI.Const.WS_CHILD,
        WS_VISIBLE = WinAPI.Const.WS_VISIBLE,
        WS_VSCROLL = 0x00200000,
        WS_HSCROLL = 0x00100000
    }
}
