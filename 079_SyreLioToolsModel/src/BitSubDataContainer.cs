/*
 * Keeps a 16-bit register and its sixteen bit children in step: FillValues splits the register
 * into bits, and UpdateParents packs the bits back into one Int16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;

namespace SyreLio.Tools.Model
{
    public class BitSubDataContainer : SubDataContainer<byte>
    {
        public BitSubDataContainer(List<DataUnit<byte>> subData, IModbusDataUnit parent) : base(subData, parent)
        { }

        public override void FillValues(Array arr)
        {
            inChange = true;

            var array = new BitArray(new int[] { (Int16)arr.GetValue(0) });

            for (int i = 0; i < 16; i++ )
                SubData[i].Value = Convert.ToByte(array[i]);

            inChange = false;
        }

        protected override void UpdateParents()
        {
            StringBuilder sb = new StringBuilder();
            // Bits are appended most significant first, so a container with only bits 0 and 2 set
            // yields "0000000000000101", which parses to 5.
            for (int i = 15; i >= 0; i--)
                sb.Append(SubData[i].Value);

            Parent.SetValue(Convert.ToInt16(sb.ToString(), 2));
        }
    }
}
