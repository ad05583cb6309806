/*
 * All fields share offset zero, so the same four bytes read as int, float or uint.
 */
using System.Runtime.InteropServices;

namespace SyreLio.DriveProgramming.Debugger
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct SE_Union
    {
        [FieldOffset(0)]
        public int i;

        [FieldOffset(0)]
        public float f;

        [FieldOffset(0)]
        public uint ui;
    }
}
