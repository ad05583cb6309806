/*
 * Works like its base container, but for exactly two register children kept in reverse order:
 * index 1 - i maps the first word to the second child and back.
 */
using System;
using System.Collections.Generic;

namespace SyreLio.Tools.Model
{
    public class SwapedShortSubContainer : SubDataContainer<Int16>
    {
        public SwapedShortSubContainer(List<DataUnit<Int16>> subData, IModbusDataUnit parent) : base(subData, parent)
        { }

        protected override void UpdateParents()
        {
            Int16[] value = new Int16[SubData.Count];

            for (int i = 0; i < SubData.Count; i++)
                value[1 - i] = SubData[i].Value;

            Parent.FillValues(value);
        }

        public override void FillValues(Array arr)
        {
            inChange = true;
            var arr1 = new Int16[SubData.Count];
            Buffer.BlockCopy(arr, 0, arr1, 0, Buffer.ByteLength(arr));

            // With raw words {A, B}, the second child gets A and the first gets B; UpdateParents
            // reverses this mapping when it rebuilds the parent value.
            for (int i = 0; i < SubData.Count; i++)
                SubData[1-i].Value = arr1[i];

            inChange = false;
        }
    }
}
