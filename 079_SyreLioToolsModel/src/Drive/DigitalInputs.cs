/*
 * Flag bits for digital inputs, one bit each, so Input1 | Input3 is 0x005. None is its own bit,
 * 0x200.
 */
using System;

namespace SyreLio.Tools.Model.Drive
{
    [Flags]
    public enum DigitalInputs
    {
        Input1 = 0x001,
        Input2 = 0x002,
        Input3 = 0x004,
        Input4 = 0x008,
        Input5 = 0x010,
        Input6 = 0x020,
        Input14 = 0x040,
        Input15 = 0x080,
        Input16 = 0x100,
        None = 0x200,
        Input11Position = 0x400,
    }
}
