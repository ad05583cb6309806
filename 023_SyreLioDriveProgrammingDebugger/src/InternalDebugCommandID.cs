/*
 * Identifiers for status and stack queries, numbered from zero, separate from DebugCommandID.
 */
namespace SyreLio.DriveProgramming.Debugger
{
    public enum InternalDebugCommandID
    {
        MASHINE_STATUS = 0,
        PROG_STATUS = 1,
        GET_STACK_COMMAND = 2,
        ERROR_STATUS = 3,
    }
}
