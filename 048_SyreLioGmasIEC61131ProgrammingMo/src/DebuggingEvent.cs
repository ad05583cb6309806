/*
 * Debugging actions: delete one or all breakpoints, set or remove a breakpoint, or set or reset
 * the step position; EnumItem attributes give EnumTypeConverter their labels.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.Model
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DebuggingEvent
    {
        /// <summary>
        /// Because its value is 0, DoNotUse is what an uninitialized field of this type holds.
        /// </summary>
        [EnumItem("DoNotUse", true, "Do not use debugging data.")]
        DoNotUse            = 0,

        [EnumItem("DelAllBreakpoints", true, "Delete all breakpoints.")]
        DelAllBreakpoints   = 1,

        [EnumItem("DelBreakpoint", true, "Delete breakpoint.")]
        DelBreakpoint       = 2,

        [EnumItem("SetBreakpoint", true, "Set or remove breakpoint.")]
        SetBreakpoint       = 3,

        [EnumItem("SetStepPos", true, "Set debugging position.")]        
        SetStepPos          = 4,

        [EnumItem("ResetStepPos", true, "Reset debugging position.")]        
        ResetStepPos        = 5
    }
}
