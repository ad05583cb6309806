/*
 * Thirty-two single-bit flags on a uint, F01 as bit 0 through F32 as bit 31, with Clear as no bits
 * set.
 */
using System;

namespace SyreLio.Core.Base.Utils
{
	[Flags]
	public enum Flag : uint
	{
		Clear = 0,
		F01 = 1 << 0,
		F02 = 1 << 1,
		F03 = 1 << 2,
		F04 = 1 << 3,
		F05 = 1 << 4,
		F06 = 1 << 5,
		F07 = 1 << 6,
		F08 = 1 << 7,
		F09 = 1 << 8,
		F10 = 1 << 9,
		F11 = 1 << 10,
		F12 = 1 << 11,
		F13 = 1 << 12,
		F14 = 1 << 13,
		F15 = 1 << 14,
		F16 = 1 << 15,
		F17 = 1 << 16,
		F18 = 1 << 17,
		F19 = 1 << 18,
		F20 = 1 << 19,
		F21 = 1 << 20,
		F22 = 1 << 21,
		F23 = 1 << 22,
		F24 = 1 << 23,
		F25 = 1 << 24,
		F26 = 1 << 25,
		F27 = 1 << 26,
		F28 = 1 << 27,
		F29 = 1 << 28,
		F30 = 1 << 29,
		F31 = 1 << 30,
		/// <summary>
		/// 1u keeps the shift unsigned; 1 &lt;&lt; 31 is a negative int constant that cannot
		/// convert to the uint base type.
		/// </summary>
		F32 = 1u << 31,

		F33 = 0
	}
}
