/*
 * Resolves text commands to object-dictionary entries that give their access kind, type, index and
 * sub-index. A fixed table of two-letter mnemonics, in upper and lower case, is built once.
 * GetObjectByCommand upper-cases a command, handles the BH=<n> form by turning the lowest set bit
 * of n into a sub-index, and forces any command containing DL, ZX or XQ to that mnemonic. It then
 * looks up the first two characters. An unknown mnemonic falls back to CommandParsing, which
 * labels the command PDO or OS by its shape and argument. DATA_OBJECT is the entry type shared by
 * both paths.
 */
namespace DraleLix.Drive.EASComponents.DriveCAN
{
    using System.Collections.Generic;
    using DraleLix.Drive.EASComponents.Utils;

    /// <summary>
    /// Each instance owns its own table; entries are added by the constructor or by AddDataObject
    /// and are never removed.
    /// </summary>
    public class GallerexCANObjectDictionary
    {
        #region Fields

        /// <summary>
        /// Keyed by DATA_OBJECT.Name with the default case-sensitive comparer, so "CC" and "cc" are
        /// separate keys.
        /// </summary>
        private Dictionary<string, DATA_OBJECT> _dict;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Every name is added once, because Dictionary.Add throws on a duplicate and would abort
        /// construction. Several names share an index (LS and DL both use 8304). Only LD/ld and
        /// SV/sv carry sub-index 1 and a "load"/"save" signature; all others use sub-index 0 and an
        /// empty signature.
        /// </summary>
        public GallerexCANObjectDictionary()
        {
            _dict = new Dictionary<string, DATA_OBJECT>();

            // CC Command
            DATA_OBJECT objectTemp = new DATA_OBJECT("CC", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                                     (ushort)8307, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // CS Command
            objectTemp = new DATA_OBJECT("CS", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)8305, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // LS Command
            objectTemp = new DATA_OBJECT("LS", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, (ushort)8304,
                                         (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // DL Command
            objectTemp = new DATA_OBJECT("DL", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, (ushort)8304,
                                         (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // MZ Command
            objectTemp = new DATA_OBJECT("MZ", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, (ushort)8306,
                                         (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // SC Command
            objectTemp = new DATA_OBJECT("SC", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, (ushort)8305,
                                         (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // VR Command
            objectTemp = new DATA_OBJECT("VR", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x100A, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // DF Command
            objectTemp = new DATA_OBJECT("DF", DATA_OBJECT_ACCESS.SDO_DOWNLOAD, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2090, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // DS Command
            objectTemp = new DATA_OBJECT("DS", DATA_OBJECT_ACCESS.SDO_DOWNLOAD, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2091, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // LD Command
            objectTemp = new DATA_OBJECT("LD", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x1011, 1, "load");
            _dict.Add(objectTemp.Name, objectTemp);

            // SV Command
            objectTemp = new DATA_OBJECT("SV", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x1010, 1, "save");
            _dict.Add(objectTemp.Name, objectTemp);

            // ZX Command
            objectTemp = new DATA_OBJECT("ZX", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2060, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // XQ Command
            objectTemp = new DATA_OBJECT("XQ", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2074, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // BH Command
            objectTemp = new DATA_OBJECT("BH", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.Record, (ushort)0x2030,
                                         (byte)0, "");
            // BH is the only Record-type entry; its stored sub-index 0 is replaced in a copy when
            // GetObjectByCommand sees the BH=<n> form.
            _dict.Add(objectTemp.Name, objectTemp);

            // CD Command
            objectTemp = new DATA_OBJECT("CD", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2080, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // cc Command
            objectTemp = new DATA_OBJECT("cc", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString
                                         , (ushort)0x2073, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // cs Command
            objectTemp = new DATA_OBJECT("cs", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2071, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // ls Command
            objectTemp = new DATA_OBJECT("ls", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2070, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // dl Command
            objectTemp = new DATA_OBJECT("dl", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2070, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // mz Command
            objectTemp = new DATA_OBJECT("mz", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString
                                         , (ushort)0x2072, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // sc Command
            objectTemp = new DATA_OBJECT("sc", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2071, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // vr Command
            objectTemp = new DATA_OBJECT("vr", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x100A, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // df Command
            objectTemp = new DATA_OBJECT("df", DATA_OBJECT_ACCESS.SDO_DOWNLOAD, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2090, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // ld Command
            objectTemp = new DATA_OBJECT("ld", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x1011, 1, "load");
            _dict.Add(objectTemp.Name, objectTemp);

            // sv Command
            objectTemp = new DATA_OBJECT("sv", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x1010, 1, "save");
            _dict.Add(objectTemp.Name, objectTemp);

            // zx Command
            objectTemp = new DATA_OBJECT("zx", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2060, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // xq Command
            objectTemp = new DATA_OBJECT("xq", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2074, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // bh Command
            objectTemp = new DATA_OBJECT("bh", DATA_OBJECT_ACCESS.SDO_UPLOAD, DATA_OBJECT_TYPE.Record, (ushort)0x2030,
                                         (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);

            // cd Command
            objectTemp = new DATA_OBJECT("cd", DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString,
                                         (ushort)0x2080, (byte)0, "");
            _dict.Add(objectTemp.Name, objectTemp);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns false, and leaves the table unchanged, when the name is already present or when
        /// obj or its name is null. Every exception from Add is caught.
        /// </summary>
        public bool AddDataObject(DATA_OBJECT obj)
        {
            try
            {
                _dict.Add(obj.Name, obj);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null cmd throws before any lookup. Matching runs on the upper-cased text. The result
        /// is the stored entry itself, or a copy for BH=&lt;n&gt;, or a new nameless object for an
        /// unknown mnemonic, or null when fewer than two characters remain.
        /// </summary>
        public DATA_OBJECT GetObjectByCommand(string cmd)
        {
            cmd = cmd.ToUpper();
            DATA_OBJECT retObj = DATA_OBJECT.CreateEmpty();

            int bhIndex = -1;
            int bhVal = -1;
            string objName = cmd;
            // Stays true unless the BH=<n> form is found; the false value is what triggers the
            // sub-index copy further down.
            bool isBHCommand = true;

            // Needs "BH=" somewhere and the first digit of the string at position 3, so "BH=4"
            // qualifies while "BH=X4" does not.
            if (cmd.IndexOf("BH=") != -1 && cmd.IndexOfAny("0123456789".ToCharArray()) == 3)
            {
                bhIndex = cmd.IndexOf("=");
                objName = cmd.Substring(bhIndex + 1);
                bhVal = DraleLix.Drive.EASComponents.Utils.StringHelper.ParseInt32(objName);

                byte i;
                // Finds the lowest set bit of the parsed value. For BH=4 (binary 100), the loop
                // stops at i = 2. If no bit is set, as for BH=0, the loop runs out at i = 32.
                for (i = 0; i < 32; i++)
                {
                    if ((bhVal >> i &
                         1) == 1)
                    {
                        break;
                    }
                }

                objName = "BH";
                // The sub-index is one-based, so BH=4 gives 3, BH=1 gives 1 and BH=0 gives 33. The
                // largest value, 33, fits in a byte.
                bhVal = (byte)(i + 1); // Adding one as CID are by 1 and not bo 0

                isBHCommand = false;
            }

            // A match anywhere in the text counts, and these three checks override any earlier
            // objName. When several match, the last check wins, so text containing both ZX and XQ
            // resolves to XQ.
            if (cmd.IndexOf("DL") != -1)
            {
                objName = "DL";
            }

            if (cmd.IndexOf("ZX") != -1)
            {
                objName = "ZX";
            }

            if (cmd.IndexOf("XQ") != -1)
            {
                objName = "XQ";
            }

            // Empty or one-character commands, such as "A", return null rather than an empty
            // object.
            if (objName.Length < 2)
            {
                return null;
            }

            // Only the first two characters form the key, so "PX=100" looks up "PX" and the rest
            // is ignored here.
            string firstTwo = objName.Substring(0, 2);
            if (_dict.TryGetValue(firstTwo, out retObj))
            {
                if (!isBHCommand)
                {
                    // A copy carries the sub-index, so the entry stored in the dictionary keeps
                    // its own sub-index for later BH lookups.
                    retObj = new DATA_OBJECT(retObj.Name, retObj.Access, retObj.Type, retObj.Index, (byte)bhVal,
                                             retObj.Signature);
                }
            }
            else
            {
                // For a mnemonic missing from the table, only the access kind is decided; the
                // returned object has an empty name and index 0.
                DATA_OBJECT_ACCESS access;
                CommandParsing(objName, out access);
                return new DATA_OBJECT(string.Empty, access, DATA_OBJECT_TYPE.VisibleString, 0, 0, string.Empty);
            }

            return retObj;
        }

        /// <summary>
        /// Labels a command by its shape. A bare two-character name is PDO. A name followed by
        /// "[..]" as the whole tail, by "[..]=value", or by "=value" is judged by its argument.
        /// Everything else is OS.
        /// </summary>
        private void CommandParsing(string cmd,
                                                      out DATA_OBJECT_ACCESS access)
        {
            // OS is also the result for a bracketed form with text after "]" that does not start
            // with "=".
            access = DATA_OBJECT_ACCESS.OS_COMMAND;
            string exponentOrVariableName = string.Empty;
            bool isInt = false;

            // If only two char long cmd, Assume PDO Command
            if (cmd.Length == 2)
            {
                access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                return;
            }

            // Only the first '[', ']' and '=' are found, so the bracket rule needs '[' exactly at
            // position 2 and a later ']'.
            int indexOfSquareBracketOpening = cmd.IndexOf('[');
            int indexOfSquareBracketClosing = cmd.IndexOf(']');
            int indexOfEqualSign = cmd.IndexOf('=');

            // Two char long command followed by bracketed notation [..]
            if ((indexOfSquareBracketOpening == 2) && (indexOfSquareBracketClosing > indexOfSquareBracketOpening))
            {
                // There is are character after the closing bracket
                if (indexOfSquareBracketClosing != (cmd.Length - 1))
                {
                    // Check for writing
                    if (indexOfEqualSign == (indexOfSquareBracketClosing + 1))
                    {
                        // This is a write command so take into account only what follows and after the '='
                        exponentOrVariableName = cmd.Substring((indexOfEqualSign + 1), ((cmd.Length - indexOfEqualSign) - 1));

                        // Check for Int
                        isInt = DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseIntegerInt32(exponentOrVariableName, out int result);
                        // The integer test runs first, so "PX[1]=100" is PDO even though "100"
                        // would also parse as a float. The exponent/decimal parse is tried before
                        // the plain float parse, and any argument that passes neither stays OS.
                        if (isInt)
                            access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                        // Exponent is always SDO
                        else if ((DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseFloat(exponentOrVariableName, System.Globalization.NumberStyles.AllowExponent | System.Globalization.NumberStyles.AllowDecimalPoint, out float fResult)) || DraleLix.Drive.EASComponents.Utils.StringHelper.IsExponent(exponentOrVariableName))
                            access = DATA_OBJECT_ACCESS.OS_COMMAND;
                        // Other float (not exponent) is PDO
                        else if (DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseFloat(exponentOrVariableName, out fResult))
                            access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                        else
                            access = DATA_OBJECT_ACCESS.OS_COMMAND;
                    }
                }
                else
                {
                    // The closing bracket ends the command so take into account only what is between the brackets
                    exponentOrVariableName = cmd.Substring((indexOfSquareBracketOpening + 1), ((indexOfSquareBracketClosing - indexOfSquareBracketOpening) - 1));

                    // Check for Int
                    isInt = DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseIntegerInt32(exponentOrVariableName, out int result);
                    // For a closing bracket that ends the command, the text between the brackets
                    // is judged instead, so "UI[3]" gives "3" and PDO.
                    if (isInt)
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                    // Exponent is always SDO
                    else if ((DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseFloat(exponentOrVariableName, System.Globalization.NumberStyles.AllowExponent | System.Globalization.NumberStyles.AllowDecimalPoint, out float fResult)) || DraleLix.Drive.EASComponents.Utils.StringHelper.IsExponent(exponentOrVariableName))
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                    // Other float (not exponent) is PDO
                    else if (DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseFloat(exponentOrVariableName, out fResult))
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                    else
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                }
            }
            else
            {
                // Two char long cmd containing the equal sign

                if (indexOfEqualSign == 2)
                {
                    // This is a write command so take into account only what follows and after the '='
                    exponentOrVariableName = cmd.Substring((indexOfEqualSign + 1), ((cmd.Length - indexOfEqualSign) - 1));

                    // Check for Int
                    isInt = DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseIntegerInt32(exponentOrVariableName, out int result);
                    // The plain "=" form is judged the same way: "PX=100" yields "100" and PDO.
                    if (isInt)
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                    // Exponent is always SDO
                    else if ((DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseFloat(exponentOrVariableName, System.Globalization.NumberStyles.AllowExponent | System.Globalization.NumberStyles.AllowDecimalPoint, out float fResult)) || DraleLix.Drive.EASComponents.Utils.StringHelper.IsExponent(exponentOrVariableName))
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                    // Other float (not exponent) is PDO
                    else if (DraleLix.Drive.EASComponents.Utils.StringHelper.TryParseFloat(exponentOrVariableName, out fResult))
                        access = DATA_OBJECT_ACCESS.PDO_COMMAND;
                    else
                        access = DATA_OBJECT_ACCESS.OS_COMMAND;
                }
                else
                {
                    // Reached for commands longer than two characters with neither a bracket at
                    // position 2 nor "=" at position 2, for example "PX 100".
                    access = DATA_OBJECT_ACCESS.OS_COMMAND;
                }
            }
        }
        #endregion Methods
    }

    #region Data Object

    /// <summary>
    /// Name, Type, Index and Signature are fixed at construction. Access and SubIndex can be
    /// changed afterwards.
    /// </summary>
    public class DATA_OBJECT
    {
        #region Fields

        private string _name;
        private DATA_OBJECT_ACCESS _access;
        private DATA_OBJECT_TYPE _type;
        private ushort _index;
        private byte _subIndex;
        private string _signature;

        #endregion Fields

        #region Properties

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public DATA_OBJECT_ACCESS Access
        {
            get
            {
                return _access;
            }
            set
            {
                _access = value;
            }
        }

        public DATA_OBJECT_TYPE Type
        {
            get
            {
                return _type;
            }
        }

        public ushort Index
        {
            get
            {
                return _index;
            }
        }

        /// <summary>
        /// GetObjectByCommand returns the stored instance for most commands, so setting SubIndex on
        /// that result changes the table entry for all later lookups.
        /// </summary>
        public byte SubIndex
        {
            get
            {
                return _subIndex;
            }
            set
            {
                _subIndex = value;
            }
        }

        public string Signature
        {
            get
            {
                return _signature;
            }
        }

        #endregion Properties

        #region Constructors

        public DATA_OBJECT(string name, DATA_OBJECT_ACCESS access, DATA_OBJECT_TYPE type, ushort index,
                           byte subindex, string signature)
        {
            _name = name;
            _access = access;
            _type = type;
            _index = index;
            _subIndex = subindex;
            _signature = signature;
        }

        /// <summary>
        /// Uses the same defaults as CreateEmpty: empty name and signature, OS access and
        /// VisibleString type, with only the index and sub-index supplied.
        /// </summary>
        public DATA_OBJECT(ushort index, byte subindex)
        {
            _name = string.Empty;
            _access = DATA_OBJECT_ACCESS.OS_COMMAND;
            _type = DATA_OBJECT_TYPE.VisibleString;
            _index = index;
            _subIndex = subindex;
            _signature = string.Empty;
        }

        /// <summary>
        /// The same values as the fallback object built for unknown mnemonics, except that the
        /// access kind here is always OS.
        /// </summary>
        public static DATA_OBJECT CreateEmpty()
        {
            return new DATA_OBJECT(string.Empty, DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0, 0,
                                   string.Empty);
        }
        #endregion Constructors
    }
    #endregion
}
