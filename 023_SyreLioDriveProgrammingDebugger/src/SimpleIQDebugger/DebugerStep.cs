/*
 * Names the states of a debug session, such as running, halted, the watch phases, attach and
 * detach.
 */
namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public enum DebugerStep
    {
        None,
        BeforePerormWatch,
        AfterPerformWatch,
        ProgramHalted,
        NotRunning,
        AbortedOrFault,
        NotExist,
        Running,
        DebuggerStarted,
        DebuggerStoped,
        DebuggingProgramStoped,
        AttachToProcess,
        DetachFromProcess

    }
}
