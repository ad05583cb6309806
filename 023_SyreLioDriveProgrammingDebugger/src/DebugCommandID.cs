/*
 * Numeric identifiers of the debug commands, used as IDebugCommand.ID and as the command argument
 * of IDebugger.SendDebugCommand.
 */
namespace SyreLio.DriveProgramming.Debugger
{
    public enum DebugCommandID
    {
        START_DEBUG_SESSION = 50,
        STOP_DEBUG_SESSION = 51,
        STEP_OVER_COMMAND = 52,
        STEP_IN_COMMAND = 53,
        STEP_OUT_COMMAND = 54,
        GO_COMMAND = 55,
        BREAK_COMMAND = 56,
        ADD_BREAKPOINT_COMMAND = 57,
        REM_BREAKPOINT_COMMAND = 58,
        REM_ALL_BREAKPOINTS = 59,
        VIEW_VARIABLE = 60,
        WATCH_VARIABLE = 61,
        REM_WATCH_VARIABLE = 62,
        RUN_TO_CURSOR_COMMAND = 63,
        ATTACH_TO_PROCCESS = 64,
        DETACH_FROM_PROCCESS = 65,
        EXEQUTE_COMMAND = 66,
        ADD_ENTRYPOINT_BREAK = 67,
        SET_WATCH_VARIABLE_VALUE = 68,

        /// <summary>
        /// Numbering jumps from 68 to 71, so code that maps these values must not assume a
        /// contiguous range.
        /// </summary>
        UPDATE_WATCH_LIST = 71
    }
}
