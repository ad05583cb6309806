/*
 * Represents a 32-bit integer that is shown in hex and split into two consecutive 16-bit register
 * children, optionally in swapped order.
 */
using System;
using SyreLio.Tools.Model.ModbusConfiguration;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyreLio.Tools.Model
{
    public class LongDataUnit : DataUnit<Int32>, ISwapData
    {
        public IList Registers
        {
            get { return Children; }
            // Exposes the children as a plain list; assigning a list rebuilds the unswapped
            // register container around it.
            set { SubContainer = new SubDataContainer<Int16>(value as List<DataUnit<Int16>>, this); }
        }

        public override String DisplayValue
        {
            get
            {
                // Pads to eight hex digits, so 65536 gives "0x00010000"; the setter parses base
                // 16, which accepts the "0x" prefix, so the text round-trips.
                return String.Format("0x{0:X8}", Value);
            }
            set
            {
                this.Value = Convert.ToInt32(value, 16);
            }
        }

        protected override void FillChildren()
        {
            if (IsSwapped)
                SubContainer = new SwapedShortSubContainer(ShortDataUnit.GetDefaultShortArray(Region, ChildAlias, Adress), this);
            else
                SubContainer = new SubDataContainer<Int16>(ShortDataUnit.GetDefaultShortArray(Region, ChildAlias, Adress), this);
            SubContainer.FillValues(new Int32[] { Value });
        }


        public bool IsSwapped { get; set; }
    }
}
