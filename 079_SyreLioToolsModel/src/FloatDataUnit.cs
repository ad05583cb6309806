/*
 * Represents a float whose children are the two 16-bit registers that hold its bit pattern.
 */
using System;

namespace SyreLio.Tools.Model
{
    public class FloatDataUnit : DataUnit<float>, ISwapData
    {
        public override bool HasChildren
        {
            get
            {
                return false;
            }
        }

        protected override void FillChildren()
        {
            if (IsSwapped)
                SubContainer = new SwapedShortSubContainer(ShortDataUnit.GetDefaultShortArray(Region, ChildAlias, Adress), this);
            else
                SubContainer = new SubDataContainer<Int16>(ShortDataUnit.GetDefaultShortArray(Region, ChildAlias, Adress), this);
            // FillValues copies the float's four raw bytes into two Int16 values, and IsSwapped
            // chooses the container that stores them in reverse register order.
            SubContainer.FillValues(new float[] { Value });
        }

        public bool IsSwapped { get; set; }
    }
}
