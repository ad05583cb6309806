/*
 * Models a single bit of a 16-bit register as a byte that may only be 0 or 1. GetDefault16BitArray
 * builds the sixteen read-only children that a register's bit container fills and reads back, each
 * sharing the register's region and address and differing only in BitIndex. The Value setter
 * throws for anything above 1, and the string indexer reports the same condition as a validation
 * message for the Value and DisplayValue columns.
 */
using System;
using SyreLio.Tools.Model.ModbusConfiguration;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Tools.Model.Properties;
using System.Collections.Generic;

namespace SyreLio.Tools.Model
{
    public class BitDataUnit : DataUnit<Byte>
    {
        protected override String BuildAdressDescreption()
        {
            // Without a parent the bit is described like any other unit; with one, BitIndex is
            // added after region and address.
            if (Parent == null)
                return base.BuildAdressDescreption();

            return String.Format(Resources.BitAdressDescription, Region, Adress, BitIndex);
        }

        public int BitIndex { get; set; }

        private static String type;

        public bool IsReadOnly { get; set; }

        public override string DisplayType
        {
            get { return type; }
        }

        public static List<DataUnit<Byte>> GetDefault16BitArray(int region, int adress, string childAlias)
        {
            var returnValue = new List<DataUnit<Byte>>();
            for (int i = 0; i < 16; i++ )
            {
                // Alias numbers run from 1 to 16 while BitIndex runs from 0 to 15, so the child
                // with BitIndex 3 gets the suffix 4.
                returnValue.Add(new BitDataUnit() { Region = region, IsReadOnly = true, TypeName = Resources.Bit_Prefix, Adress = 
                    adress, BitIndex = i, Alias = childAlias + Resources.Line + Resources.Bit_Prefix + Resources.Line + (i + 1)});
            }
			return returnValue;
        }

        /// <summary>
        /// Runs once for the type, so every bit shares the same display type text, built from
        /// DataTypeFormat with the argument 1.
        /// </summary>
        static BitDataUnit()
        {
            type = String.Format(Resources.DataTypeFormat, 1);
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Byte Value
        {
            get { return base.Value; }
            set 
            {
                if (value < 0 || value > 1)
                    throw new Exception();
                base.Value = value; 
            }
        }

        public override bool HasChildren
        {
            get
            {
                return false;
            }
        }

        public string Error { get { return null; } }

        public string this[string columnName]
        {
            get 
            {
                if (columnName == "Value" || columnName == "DisplayValue")
                    if (Value > 1 || Value < 0)
                        return Resources.InvalidBit;
                return null;
            }
        }
    }
}
