using System;

namespace SyreLio.Core.Programs
{
    /// <summary>
    /// State of the user program on a drive, as its status reports it (the drive's codes are
    /// cast to this enum): the auto phasing states below -1 (a drive without a program tells -2),
    /// stopped 0, running 1. InvalidProgramStatus is the program's own, before the drive told any;
    /// Done, a run that ended, is stopped. Upper-case names are synonyms of the others.
    /// </summary>
    public enum ProgramStatus
    {
        InvalidProgramStatus = -4,
        INVALID_NUMBER_OF_SECTIONS = InvalidProgramStatus,
        FeedbackAutoPhasing = -3,
        PowerAutoPhasing = -2,
        Unknown = -1,
        UNKNOWN = Unknown,
        Stopped = 0,
        STOP = Stopped,
        STOPPED = Stopped,
        NotRunning = Stopped,
        ProgramIdle = Stopped,
        Running = 1,
        RUN = Running,
        RUNNING = Running,
        Halted = 4,
        ProgramStoppedOnError = 5,
        Done = Stopped
    }

    /// <summary>
    /// State of a drive program debug session.
    /// </summary>
    public enum DebuggerStatuses
    {
        NONE,
        NotInitialized,
        Initializing,
        Ready,
        NotRunning,
        NoDebugging,
        AttachStart,
        AttachReady,
        AttachFinished,
        GettingBreakPointsOffset,
        GettingVariables,
        Running,
        Stepping,
        Stepover,
        Paused,
        BREAK,
        Stopping,
        Stopped,
        OutOfProgram,
        Error,
        IN_ERROR,
        StoppedInError,
        ABORTED,
        USER_REQUEST,
        TargetSwitching,
        connected,
        downloading,
        running,
        debugging
    }

    /// <summary>
    /// Machine status codes reported by the drive debugger.
    /// </summary>
    public enum MachineStatus : ushort
    {
        Undefined = 0,
        Free = 1,
        Occupied = 2,
        Busy = 3,
        SE = 4,
        Error = 5,
        ErrorInFile = 6,
        DownStopped = 7,
        Unsupported = 8
    }

    /// <summary>
    /// How a drive program is compiled. DEBUG and RELEASE are synonyms of Debug and Release.
    /// </summary>
    public enum CompilationMode
    {
        None,
        Debug,
        DEBUG = Debug,
        Release,
        RELEASE = Release,
        Development,
        Flash,
        CompileLite
    }

    /// <summary>
    /// What changed in a drive project, the solution or a project-to-drive link. Added/Removed
    /// (and remove) are synonyms of Add/Remove.
    /// </summary>
    public enum TypeOfChanges
    {
        Add,
        Added = Add,
        Remove,
        Removed = Remove,
        remove = Remove,
        change,
        Name,
        Mode,
        EntryPoint,
        Configuration,
        Compilation,
        AddProgram,
        RemoveProgram,
        ProgramRemoved,
        ActiveProgramChanged
    }

    /// <summary>
    /// State of a breakpoint set in a drive program.
    /// </summary>
    public enum BreakpointStatus
    {
        Pending,
        AddtoBreaklist,
        Hit,
        Fail
    }

    /// <summary>
    /// What changed in a watched variable or the watch list; values combine as flags.
    /// ListChange is a synonym of List.
    /// </summary>
    [Flags]
    public enum WatchPairChangeType
    {
        None = 0,
        Value = 1,
        Name = 2,
        Variable = 4,
        List = 8,
        ListChange = List
    }
}
