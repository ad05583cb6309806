/*
 * Flag bits for digital outputs, one per bit. None is bit 0x200, so it differs from an empty set
 * of zero.
 */
using System;

namespace SyreLio.Tools.Model.Drive
{
    [Flags]
    public enum DigitalOutputs
    {
        Output1 = 0x001,
        Output2 = 0x002,
        Output3 = 0x004,
        Output4 = 0x008,
        Output5 = 0x010,
        Output6 = 0x020,
        Output14 = 0x040,
        Output15 = 0x080,
        Output16 = 0x100,
        None = 0x200,
    }
}
