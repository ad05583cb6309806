/*
 * Tags a stack entry as integer or float; UNDEFINED is -1.
 */
namespace SyreLio.DriveProgramming.Debugger
{
    public enum STACK_ENTRY_TYPE
    {
        UNDEFINED = -1,
        INTEGER = 0,
        FLOAT = 1
    }
}
