/*
 * Packs and unpacks I/O configuration fields in a 32-bit integer. Bit 0 holds the logic level, and
 * the field read by GetSubSet(1, 4) holds the output or input functional behavior. Each setter
 * wraps the word in a BitHelper32, changes one field and writes the result back through the ref
 * argument, so the other field keeps its value.
 */
using SyreLio.Core.Base.Utils;
using System;

namespace SyreLio.Tuner.Model
{
    public class IOHelper
    {
        /// <summary>
        /// Example: ol = 6 with HighLevel sets bit 0, giving 7; LowLevel applied to 7 gives 6
        /// again.
        /// </summary>
        public static void SetLogicLevel(ref Int32 ol, IOEnums.LogicLevel level)
        {
            var v = new BitHelper32((uint)ol);
            if (level == IOEnums.LogicLevel.HighLevel)
                v.SetBit(0x0);
            else
                v.ClearBit(0x0);
            ol = (Int32)v.Value;
        }

        public static Boolean IsHighLogicLevel(Int32 ol)
        {
            var v = new BitHelper32((uint)ol);
            return v.IsBitSet(0);
        }

        /// <summary>
        /// Any value whose bit 0 is clear counts as low, so there is no third state.
        /// </summary>
        public static Boolean IsLowLogicLevel(Int32 ol)
        {
            return !IsHighLogicLevel(ol);
        }

        public static OutputFunctionalBehavior GetOutputFunctionalBehavior(int ol)
        {
            var v = new BitHelper32((uint)ol);
            return (OutputFunctionalBehavior)v.GetSubSet(1, 4);
        }

        public static void SetOutputFunctionalBehavior(ref int ol, OutputFunctionalBehavior fb)
        {
            var v = new BitHelper32((uint)ol);
            v.SetSubSet(1, 4, (uint)fb);
            ol = (Int32)v.Value;
        }

        public static IOEnums.InputFunctionalBehavior GetInputFunctionalBehavior(int il)
        {
            var v = new BitHelper32((uint)il);
            return (IOEnums.InputFunctionalBehavior)v.GetSubSet(1, 4);
        }

        public static void SetInputFunctionalBehavior(ref Int32 il, IOEnums.InputFunctionalBehavior fb)
        {
            var v = new BitHelper32((uint)il);
            v.SetSubSet(1, 4, (uint)fb);
            il = (Int32)v.Value;
        }

    }
}
