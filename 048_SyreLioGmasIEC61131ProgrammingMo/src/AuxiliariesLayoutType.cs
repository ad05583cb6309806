/*
 * Flags; combining ShowFirst|ShowSecond gives 3, which shows both auxiliaries.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.Model
{
    [Flags]
    public enum AuxiliariesLayoutType : int
    {
        None    = 0x0000,
        ShowFirst = 0x0001,
        ShowSecond = 0x0002
    }
}
