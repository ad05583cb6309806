namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// Project database notifications (the WParam of a DatabaseEventArgs) that touch a function
    /// block shown in the block view: the high word is the object class (2 programs and blocks,
    /// 7 and 8 variables and parameters), the low word what happened. The programming control
    /// passes these on as programs events.
    /// </summary>
    public enum ItemDBA : uint
    {
        /// <summary>Block deleted; LParam is the block.</summary>
        UPD_PROG_DB_DEL_FUNCTION_BLOCK = 0x20002,

        /// <summary>Block renamed; LParam is the block.</summary>
        UPD_PROG_DB_NAME_FUNCTION_BLOCK = 0x20003,

        /// <summary>Input added to the block; LParam is the block.</summary>
        UPD_PROG_DB_ADD_IN_FUNCTION_BLOCK = 0x20004,

        /// <summary>Output added to the block; LParam is the block.</summary>
        UPD_PROG_DB_ADD_OUT_FUNCTION_BLOCK = 0x20005,

        /// <summary>Block code changed (its CRC); LParam is the block type.</summary>
        UPD_PROG_SCRIPT_CHANGED = 0x2000A,

        /// <summary>Variable type changed; LParam is the variable.</summary>
        UPD_PROG_DB_TYPE_VAR = 0x70001,

        /// <summary>Variable renamed; LParam is the variable.</summary>
        UPD_PROG_DB_NAME_VAR = 0x70002,

        /// <summary>Parameter added; LParam is the parameter.</summary>
        UPD_PROG_DB_ADD_PARAM = 0x70003,

        /// <summary>Variable comment changed; LParam is the variable.</summary>
        UPD_PROG_DB_COMMENT_VAR = 0x80001
    }
}
