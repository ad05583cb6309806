/*
 * Enumerates debugger session states, from attaching and starting through breakpoints, halting and
 * run-to-cursor to stopping, plus an offline state; explicit values fix each member's integer.
 */
namespace SyreLio.DriveProgramming.Model
{
    public enum DebugStates
    {
        Idle = 0,
        AttachStart = 1,
        AttachWaitForCompilation = 2,
        AttachFinish = 3,
        Detach = 4,
        StartDebugging = 5,
        StartDebuggingFinish = 6,
        RunUnderDebug = 7,
        StartDebuggingError = 8,
        StopOnBreakpoint = 9,
        Halt = 10,
        RunToCursor = 11,
        StopDebug = 12,
        BreakDebuger = 13,
        DebugBreakOnError = 14,
        WaitForDownloadFinish = 15,
        PauseStart = 16,
        OfflineDebugState = 17
    }
}
