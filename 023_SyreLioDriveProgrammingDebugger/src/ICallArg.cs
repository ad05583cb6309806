/*
 * One debug-command argument: its type and value, plus string and integer views.
 */
using System;

namespace SyreLio.DriveProgramming.Debugger
{
    public interface ICallArg 
    {
        Type TypeofArg { get; set; }
        object ArgValue { get; set; }
        string StringValue { get; }
        int IntValue { get; }
    }
}
