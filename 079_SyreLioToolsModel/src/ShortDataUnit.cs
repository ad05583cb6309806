/*
 * Represents one 16-bit register shown as four hex digits, with its sixteen bits as children.
 * GetDefaultShortArray supplies the two register children that the 32-bit and float units split
 * into.
 */
using System;
using SyreLio.Tools.Model.ModbusConfiguration;
using SyreLio.Tools.Model.Properties;
using System.Collections.Generic;

namespace SyreLio.Tools.Model
{
    public class ShortDataUnit : DataUnit<Int16>
    {
        public ShortDataUnit()
            : base()
        {
        }

        public ShortDataUnit(InnerDataUnit<Int16> inner)
            :base(inner)
        { }

        public override void RemoveValueChanged()
        {
            // Tells the inner register it has one fewer user before detaching, so a RegisterWraper
            // holding that register decrements its use count.
            Inner.RaiseLessInUse();
            base.RemoveValueChanged();
        }

        public static List<DataUnit<Int16>> GetDefaultShortArray(int region, String childAlias, int adress)
        {
            var returnValue = new List<DataUnit<Int16>>();

            for (int i = 0; i < 2; i++)
            {
                // Uses the consecutive addresses adress and adress + 1; the alias and the child
                // alias share a suffix numbered 1 or 2.
                returnValue.Add(new ShortDataUnit()
                    {
                        Region = region,
                        Adress = adress + i,
                        ChildAlias = childAlias + Resources.Line + Resources.Register_Prefix + Resources.Line + (i + 1),
                        Alias = childAlias + Resources.Line + Resources.Register_Prefix + Resources.Line + (i + 1),
                        TypeName = Resources.Register_Prefix,
                    });
            }

            return returnValue;
        }

        protected override void FillChildren()
        {
            SubContainer = new BitSubDataContainer(BitDataUnit.GetDefault16BitArray(Region, Adress, ChildAlias), this);
            SubContainer.FillValues(new Int16[] { Value}); 
        }

        public override String DisplayValue
        {
            get
            {
                // For example, -1 displays as "0xFFFF", and parsing "0xFFFF" in base 16 gives back
                // -1.
                return String.Format("0x{0:X4}", Value);
            }
            set
            {
                this.Value = Convert.ToInt16(value, 16);
            }
        }
    }
}
