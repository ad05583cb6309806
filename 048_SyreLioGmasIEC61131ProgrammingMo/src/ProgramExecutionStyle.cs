/*
 * How a program runs: in the cycle, when explicitly called, as a user-defined function block, or
 * when activated by its parent SFC program.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;


namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines style of program execution.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProgramExecutionStyle : int
    {
        /// <summary>
        /// MainProgram is 0, so it is the value of any unset ProgramExecutionStyle.
        /// </summary>
        [EnumItem("Main Program", true, "Main program (called in the cycle).")]
        MainProgram         = 0,

        [EnumItem("Sub-Program", true, "Sub-program (explicitly called by other programs).")]
        SubProgram          = 1,

        [EnumItem("UDFB", true, "User Defined Function Block.")]
        UDFB                = 2,

        [EnumItem("Child SFC Program", true, "Child SFC program (activated by its parent SFC program).")]
        ChildSFC            = 3
    }
}
