/*
 * Parses one 16-character entry of the drive's program stack into a data type, an offset and a
 * 32-bit value. The value can be read back as an integer, a float or an unsigned integer.
 * GetStackCommand creates one entry for each 16-character slice of the stack answer.
 */
using System;
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger
{
    public class STACK_ENTRY : ICloneable
    {
        STACK_ENTRY_TYPE _type;
        public STACK_ENTRY_TYPE EntryDataType
        {
            get { return _type; }
            set { _type = value; ;}
        }
        short _offset;
        public short Offset
        {
            get { return _offset; ; }
            set { _offset = value; }
        }
        private SE_Union se_data;
        /// <summary>
        /// FloatEntryValue, IntegerEntryValue and UnsignedIntegerEntryValue read the f, i and ui
        /// fields of se_data respectively; LoadFromString only assigns i.
        /// </summary>
        public float FloatEntryValue
        {
            get
            {
                return se_data.f;
            }
        }
        public int IntegerEntryValue
        {
            get
            {
                return se_data.i;
            }
        }
        public uint UnsignedIntegerEntryValue
        {
            get
            {
                return se_data.ui;
            }
        }

        /// <summary>
        /// A new entry is an INTEGER entry at offset 0 until LoadFromString replaces these fields.
        /// </summary>
        public STACK_ENTRY()
        {
            _type = STACK_ENTRY_TYPE.INTEGER;
            _offset = 0;
        }
        #region ICloneable Members

        public object Clone()
        {
            STACK_ENTRY newone = new STACK_ENTRY();
            newone._type = _type;
            newone._offset = _offset;
            newone.se_data = se_data;
            return newone;
        }

        #endregion
        /// <summary>
        /// Layout: characters 0–7 hold the 32-bit value as hex, 8–11 the entry type and 12–15 the
        /// offset. The loop starts at block 2 because the first two 4-character blocks together
        /// form the value. Returns false only when the string is shorter than 16 characters.
        /// </summary>
        public bool LoadFromString(string str)
        {
            if (str.Length < 16)
                return false;

            String t = "";

            for (int i = 2; i < 4; i++)
            {
                t = "";
                t = str.Substring(i * 4, 4);
                switch (i)
                {
                    case 2:
                        {
                            short s = StringHelper.ParseHexInt16(t);
                            _type = (STACK_ENTRY_TYPE)s;
                            break;
                        }
                    case 3:
                        {
                            short s = StringHelper.ParseHexInt16(t);
                            _offset = s;
                            break;
                        }
                }
            }
            // The result of TryParseHexInt32 is not checked, so the method still returns true when
            // these eight characters do not parse.
            StringHelper.TryParseHexInt32(str.Substring(0, 8), out se_data.i);
            
            return true;
        }
    }
}
