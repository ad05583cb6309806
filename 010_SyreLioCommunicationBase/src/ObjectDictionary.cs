/*
 * Keeps a table of two-letter command objects and maps a command string either to one of them or,
 * on a miss, to a blank object whose access kind is inferred from the command's shape. The
 * constructor registers each name in both letter cases with its index and access kind, and
 * AddDataObject lets callers extend the table. GetObjectByCommand uppercases the input and reduces
 * BH, DL, ZX and XQ commands to their bare key. It then looks up the first two characters and,
 * when that key is unknown, hands the text to CommandParsing. CommandParsing reads brackets and an
 * equals sign to choose PDO_COMMAND or OS_COMMAND.
 */
using System;
using System.Collections.Generic;

namespace SyreLio.Communication.Base
{
    public class ObjectDictionary
    {
        /// <summary>
        /// Keyed by the exact, case-sensitive command name, with one object per key.
        /// </summary>
        private Dictionary<string,DATA_OBJECT> _dict;

        /// <summary>
        /// Registers 14 commands twice, once per letter case, each with its access kind, data type
        /// and index. LD and SV also carry 1 and a signature string, while the rest carry 0 and an
        /// empty string. All names differ, so none of these Add calls throws.
        /// </summary>
        public ObjectDictionary()
        {
            _dict = new Dictionary<string, DATA_OBJECT>();
            DATA_OBJECT obj;

            //CC
            obj = new DATA_OBJECT("CC",DATA_OBJECT_ACCESS.OS_COMMAND,DATA_OBJECT_TYPE.VisibleString,0x2073,0,string.Empty);
            _dict.Add(obj.Name, obj);

            //CS
            obj = new DATA_OBJECT("CS", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2071, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //LS
            obj = new DATA_OBJECT("LS", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2070, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //DL
            obj = new DATA_OBJECT("DL", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2070, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //MZ
            obj = new DATA_OBJECT("MZ", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2072, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //SC
            obj = new DATA_OBJECT("SC", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2071, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //VR (Version)
            obj = new DATA_OBJECT("VR", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.VisibleString, 0x100A, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //DF
            obj = new DATA_OBJECT("DF", DATA_OBJECT_ACCESS.SDO_DOWNLOAD, DATA_OBJECT_TYPE.VisibleString, 0x2090, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //LD (Load Parameters)
            obj = new DATA_OBJECT("LD", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x1011, 1, "load");
            _dict.Add(obj.Name, obj);

            //SV (Save Parameters)
            obj = new DATA_OBJECT("SV", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x1010, 1, "save");
            _dict.Add(obj.Name, obj);

            //ZX
            obj = new DATA_OBJECT("ZX", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2060, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //XQ
            obj = new DATA_OBJECT("XQ", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2074, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //BH
            obj = new DATA_OBJECT("BH", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.Record, 0x2030, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //CD
            obj = new DATA_OBJECT("CD", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2080, 0, string.Empty);
            _dict.Add(obj.Name, obj);


            //lower case

            //cc
            obj = new DATA_OBJECT("cc", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2073, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //cs
            obj = new DATA_OBJECT("cs", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2071, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //ls
            obj = new DATA_OBJECT("ls", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2070, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //dl
            obj = new DATA_OBJECT("dl", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2070, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //mz
            obj = new DATA_OBJECT("mz", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2072, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //sc
            obj = new DATA_OBJECT("sc", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2071, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //vr (Version)
            obj = new DATA_OBJECT("vr", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.VisibleString, 0x100A, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //df
            obj = new DATA_OBJECT("df", DATA_OBJECT_ACCESS.SDO_DOWNLOAD, DATA_OBJECT_TYPE.VisibleString, 0x2090, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //ld (Load Parameters)
            obj = new DATA_OBJECT("ld", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x1011, 1, "load");
            _dict.Add(obj.Name, obj);

            //sv (Save Parameters)
            obj = new DATA_OBJECT("sv", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x1010, 1, "save");
            _dict.Add(obj.Name, obj);

            //zx
            obj = new DATA_OBJECT("zx", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2060, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //xq
            obj = new DATA_OBJECT("xq", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2074, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //bh
            obj = new DATA_OBJECT("bh", DATA_OBJECT_ACCESS.SDO_UPLOAD, Communication.Base.DATA_OBJECT_TYPE.Record, 0x2030, 0, string.Empty);
            _dict.Add(obj.Name, obj);

            //cd
            obj = new DATA_OBJECT("cd", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0x2080, 0, string.Empty);
            _dict.Add(obj.Name, obj);
        }

        /// <summary>
        /// Adds obj under its Name and returns true. If Add throws, as for an existing name, a null
        /// Name or a null obj, it returns false and leaves the table unchanged.
        /// </summary>
        public bool AddDataObject(DATA_OBJECT obj)
        {
            try
            {
                _dict.Add(obj.Name, obj);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the stored object for a known key, a BH copy carrying a decoded value, null when
        /// the key text is shorter than two characters, or a new unnamed object when the key is
        /// unknown. A null cmd throws at ToUpper.
        /// </summary>
        public DATA_OBJECT GetObjectByCommand(string cmd)
        {
            // Everything below compares against uppercase text, so the case of the input does not
            // change which branch is taken.
            cmd = cmd.ToUpper();
            DATA_OBJECT ret = DATA_OBJECT.CreateEmpty();

            int index = -1;
            int value = -1;

            string cmdWithoutValue = cmd;

            bool isProperCmd = true;
            
            string charToCompare = "0123456789";
            char[] c = charToCompare.ToCharArray();

            // BH is decoded only when the first digit sits at position 3, as in "BH=4". The text
            // after the first '=' is parsed, and the position of its lowest set bit plus one
            // becomes the value. Example: 4 is binary 100 with the lowest set bit at 2, giving 3,
            // and 1 gives 1. A parsed 0 has no set bit, so the loop runs out and the value is 33.
            if(cmd.IndexOf("BH=") != -1)
            {
                if (cmd.IndexOfAny(c) == 3)
                {
                    index = cmd.IndexOf("=");
                    cmdWithoutValue = cmd.Substring(index + 1);

                    value = Core.Base.Strings.StringHelper.ParseInt32(cmdWithoutValue);

                    int loopIndex = 0;

                    for (loopIndex = 0; loopIndex < 32; loopIndex++)
                    {
                        if ((value & (1 << loopIndex)) != 0)
                        {
                            break;
                        }
                    }
                    cmdWithoutValue = "BH";
                    value = loopIndex + 1;
                    // Signals that the stored BH object is not returned as is but copied with this
                    // value.
                    isProperCmd = false;
                }
            }
            
            // A DL, ZX or XQ anywhere in the text forces the key and drops any arguments. The
            // checks run in order, so when several appear, XQ wins over ZX and ZX over DL.
            if(cmd.IndexOf("DL") != -1)
            {
                cmdWithoutValue = "DL";
            }

            if(cmd.IndexOf("ZX") != -1)
            {
                cmdWithoutValue = "ZX";
            }

            if(cmd.IndexOf("XQ") != -1)
            {
                cmdWithoutValue = "XQ";
            }
            
            // Without a forced key, cmdWithoutValue is still the whole command, so only an empty
            // or one-character command returns null here.
            if (cmdWithoutValue.Length < 2)
            {
                return null;
            }

            //Extracting index string
            String idx = cmdWithoutValue.Substring(0, 2);

            //Get the command object
            if(_dict.TryGetValue(idx,out ret))
            {
                // Only the BH path clears isProperCmd; every other hit returns what TryGetValue
                // gave back.
                if(!isProperCmd)
                {
                    // A copy carries the subindex, so the stored object keeps its own for later
                    // lookups of BH.
                    ret = new DATA_OBJECT(ret.Name, ret.Access, ret.Type, ret.Index, value, ret.Signature);
                }
            }
            else//maybe a direct write of object
            {
                // Unknown keys get an unnamed object with index 0, and only the access kind comes
                // from the command text. Example: "PX=100" has '=' at position 2, so
                // CommandParsing classifies "100".
                Communication.Base.DATA_OBJECT_ACCESS access = DATA_OBJECT_ACCESS.SDO_DOWNLOAD;
                CommandParsing(cmdWithoutValue, out access);
                return new Communication.Base.DATA_OBJECT(String.Empty, access, Communication.Base.DATA_OBJECT_TYPE.VisibleString, 0, 0, String.Empty);
            }

			return ret;
		}

        /// <summary>
        /// Chooses PDO_COMMAND or OS_COMMAND from the command's shape. The shapes are exactly two
        /// characters, "XX[v]" with '[' at 2 and ']' last, "XX[i]=v" with '=' right after ']', or
        /// "XX=v" with '=' at 2. Any other shape, including a bracket pair that fits neither
        /// bracket form, yields OS_COMMAND.
        /// </summary>
        private void CommandParsing(string cmd, out DATA_OBJECT_ACCESS access)
        {
            access = DATA_OBJECT_ACCESS.OS_COMMAND;
            String value = String.Empty;
            bool isInteger = false;

            if (cmd.Length == 2)
            {
                access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                return;
            }

            Int32 intValue;
            float floatValue = 0;

            Int32 lbIndex = cmd.IndexOf('[');
            Int32 rbIndex = cmd.IndexOf(']');
            Int32 equalIndex = cmd.IndexOf('=');

            // The bracket forms take precedence: an '=' at position 2 is only checked when there
            // is no '[' at 2 followed by a ']'.
            if ((lbIndex == 2) && (rbIndex > lbIndex))
            {
                if (rbIndex == cmd.Length - 1)
                {
                    value = cmd.Substring(lbIndex + 1, rbIndex - lbIndex - 1);

                    // Each value is tried in the same order. An Int32 gives PDO_COMMAND, and a
                    // float accepted with decimal point and exponent styles, or an exponent form,
                    // gives OS_COMMAND. A float accepted by the other TryParseFloat overload gives
                    // PDO_COMMAND, and anything else gives OS_COMMAND.
                    isInteger = Core.Base.Strings.StringHelper.TryParseIntegerInt32(value, out intValue);

                    if (isInteger)
                    {
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                        return;
                    }
                    else if (Core.Base.Strings.StringHelper.TryParseFloat(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, ref floatValue) || Core.Base.Strings.StringHelper.IsExponent(value))
                    {
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                        return;
                    }
                    else if (Core.Base.Strings.StringHelper.TryParseFloat(value, out floatValue))
                    {
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                        return;
                    }
                    else
                    {
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                        return;
                    }
                }

                else if (equalIndex == rbIndex + 1)
                {
                    // Example: "AB[3]=7" has ']' at 4 and '=' at 5, so the text after '=' is
                    // classified and the bracketed part is ignored.
                    value = cmd.Substring(equalIndex + 1, cmd.Length - equalIndex - 1);

                    isInteger = Core.Base.Strings.StringHelper.TryParseIntegerInt32(value, out intValue);

                    if (isInteger)
                    {
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                        return;
                    }
                    else if (Core.Base.Strings.StringHelper.TryParseFloat(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, ref floatValue) || Core.Base.Strings.StringHelper.IsExponent(value))
                    {
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                        return;
                    }
                    else if (Core.Base.Strings.StringHelper.TryParseFloat(value, out floatValue))
                    {
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                        return;
                    }
                    else
                    {
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                        return;
                    }
                }
            }

            else if (equalIndex == 2)
            {
                // Example: "AB=12" yields the value "12"; an empty value after '=' still goes
                // through the same tests.
                value = cmd.Substring(equalIndex + 1, cmd.Length - equalIndex - 1);

                isInteger = Core.Base.Strings.StringHelper.TryParseIntegerInt32(value, out intValue);

                if (isInteger)
                {
                    access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                    return;
                }
                else if (Core.Base.Strings.StringHelper.TryParseFloat(value, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowExponent, ref floatValue) || Core.Base.Strings.StringHelper.IsExponent(value))
                {
                    access = DATA_OBJECT_ACCESS.OS_COMMAND;
                    return;
                }
                else if (Core.Base.Strings.StringHelper.TryParseFloat(value, out floatValue))
                {
                    access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                    return;
                }
                else
                {
                    access = DATA_OBJECT_ACCESS.OS_COMMAND;
                    return;
                }
            }

            //if nothing else return OS_Command
            access = DATA_OBJECT_ACCESS.OS_COMMAND;
        }
    }
}
