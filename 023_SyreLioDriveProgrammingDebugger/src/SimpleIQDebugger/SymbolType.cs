/*
 * Kinds of symbol, each carrying a Description attribute with display text; the numbers are what
 * SymbolInfo.Type returns.
 */
using System.ComponentModel;

namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    public enum SymbolType
    {
        [Description("")]
        None = 0,
        [Description("Global Variable")]
        GlobalVariable = 1,
        [Description("Local Variable")]
        LocalVariable = 2,
        [Description("Drive Variable")]
        DriveCommand = 3,
        [Description("Code")]
        Code = 4
    }
}
