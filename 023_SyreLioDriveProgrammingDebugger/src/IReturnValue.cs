/*
 * Read-only result of a debug command: its type and value.
 */
using System;

namespace SyreLio.DriveProgramming.Debugger
{
    public interface IReturnValue 
    {
        Type TypeofArg { get; }
        object RetValue { get; }
     
    }
}
