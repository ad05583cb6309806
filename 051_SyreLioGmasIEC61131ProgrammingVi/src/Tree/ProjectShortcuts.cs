/*
 * Bit flags choosing project shortcuts; Default combines the four named bits into 15, and All sets
 * the low sixteen bits.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    [Flags]
    public enum ProjectShortcuts
    {
        None = 0,
        Variables = 1,
        Defines = 2,
        DataTypes = 4,
        Profiles = 8,
        Default = Variables | Defines | DataTypes | Profiles,
        All = 0xFFFF
    }
}
