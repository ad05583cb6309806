/*
 * Outcome of a project compilation: succeeded (0), failed (1) or already up to date (2), with
 * EnumItem labels that EnumTypeConverter uses for display.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.Model
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum CompilationResult : int
    {
        [EnumItem("OK", true, "The project compilation succeeded.")]
        OK              = 0,

        [EnumItem("Failed", true, "The project compilation failed.")]
        Failed          = 1,

        [EnumItem("Up to date", true, "The project is up to date.")]
        UpToDate        = 2
    }
}
