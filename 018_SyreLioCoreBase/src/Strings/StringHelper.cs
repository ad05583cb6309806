using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyreLio.Core.Base.Strings
{
    /// <summary>
    /// Culture-free conversions between numbers and text (drive commands, files and settings are
    /// written and read with the invariant culture), and a few path helpers.
    /// </summary>
    public static class StringHelper
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// A drive command: two letters or more in group "cmd", then an optional index in square
        /// brackets in group "Indx". "AA[1]" gives cmd "AA" and Indx "1".
        /// </summary>
        public const string DriveCommandValidate = @"^\s*(?<cmd>[A-Za-z][A-Za-z0-9_]*)\s*(\[\s*(?<Indx>\d+)\s*\])?";

        #region ToString

        public static string ToString(bool value)
        {
            return value.ToString(Invariant);
        }

        public static string ToString(byte value)
        {
            return value.ToString(Invariant);
        }

        public static string ToString(short value)
        {
            return value.ToString(Invariant);
        }

        public static string ToString(ushort value)
        {
            return value.ToString(Invariant);
        }

        public static string ToString(int value)
        {
            return value.ToString(Invariant);
        }

        public static string ToString(long value)
        {
            return value.ToString(Invariant);
        }

        /// <summary>
        /// "R" keeps every digit, so the text reads back to the same number.
        /// </summary>
        public static string ToString(float value)
        {
            return value.ToString("R", Invariant);
        }

        public static string ToString(double value)
        {
            return value.ToString("R", Invariant);
        }

        public static string ToString(byte value, string format)
        {
            return value.ToString(format, Invariant);
        }

        public static string ToString(sbyte value, string format)
        {
            return value.ToString(format, Invariant);
        }

        /// <summary>
        /// For example (255, "X4") gives "00FF".
        /// </summary>
        public static string ToString(int value, string format)
        {
            return value.ToString(format, Invariant);
        }

        public static string ToString(double value, string format)
        {
            return value.ToString(format, Invariant);
        }

        #endregion

        #region Parse (throws on text that is no number of the type)

        public static byte ParseByte(string value)
        {
            return byte.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static ushort ParseUint16(string value)
        {
            return ushort.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static int ParseInt32(string value)
        {
            return int.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static uint ParseUint32(string value)
        {
            return uint.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static double ParseDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, Invariant);
        }

        /// <summary>
        /// Hexadecimal, with or without "0x": "0x7FFF" and "7FFF" both give 32767.
        /// </summary>
        public static short ParseHexInt16(string value)
        {
            return short.Parse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant);
        }

        public static ushort ParseHexUint16(string value)
        {
            return ushort.Parse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant);
        }

        public static int ParseHexInt32(string value)
        {
            return int.Parse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant);
        }

        /// <summary>
        /// Case-insensitive, and a comma-separated list of names combines flags.
        /// </summary>
        public static object ParseEnum(Type enumType, string value)
        {
            return Enum.Parse(enumType, value, true);
        }

        /// <summary>
        /// The hexadecimal text as a number: "A" gives 10. Text that is no hexadecimal number
        /// gives 0.
        /// </summary>
        public static uint HexToDecimal(string value)
        {
            uint result;
            TryParseHexUint32(value, out result);
            return result;
        }

        #endregion

        #region TryParse (false and 0 on text that is no number of the type)

        public static bool TryParseBool(string value, out bool result)
        {
            return bool.TryParse(value == null ? null : value.Trim(), out result);
        }

        public static bool TryParseInt16(string value, out short result)
        {
            return short.TryParse(value, NumberStyles.Integer, Invariant, out result);
        }

        public static bool TryParseUint16(string value, out ushort result)
        {
            return ushort.TryParse(value, NumberStyles.Integer, Invariant, out result);
        }

        public static bool TryParseInt32(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.Integer, Invariant, out result);
        }

        /// <summary>
        /// Digits only, with an optional sign: no decimal point and no exponent, so "3" passes and
        /// "3.0" or "3e2" do not.
        /// </summary>
        public static bool TryParseIntegerInt32(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Invariant, out result);
        }

        public static bool TryParseUint32(string value, out uint result)
        {
            return uint.TryParse(value, NumberStyles.Integer, Invariant, out result);
        }

        public static bool TryParseFloat(string value, out float result)
        {
            return float.TryParse(value, NumberStyles.Float, Invariant, out result);
        }

        /// <summary>
        /// Parses with the styles given; on failure result keeps the value it had.
        /// </summary>
        public static bool TryParseFloat(string value, NumberStyles styles, ref float result)
        {
            float parsed;
            if (!float.TryParse(value, styles, Invariant, out parsed))
            {
                return false;
            }

            result = parsed;
            return true;
        }

        public static bool TryParseDouble(string value, out double result)
        {
            return double.TryParse(value, NumberStyles.Float, Invariant, out result);
        }

        public static bool TryParseHexByte(string value, out byte result)
        {
            return byte.TryParse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant, out result);
        }

        public static bool TryParseHexInt16(string value, out short result)
        {
            return short.TryParse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant, out result);
        }

        /// <summary>
        /// "0x1A" and "1A" both give 26.
        /// </summary>
        public static bool TryParseHexInt32(string value, out int result)
        {
            return int.TryParse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant, out result);
        }

        public static bool TryParseHexUint32(string value, out uint result)
        {
            return uint.TryParse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant, out result);
        }

        public static bool TryParseHexInt64(string value, out long result)
        {
            return long.TryParse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant, out result);
        }

        /// <summary>
        /// Converts the text to the type asked for: an enum by name, a number or date by the
        /// culture given, anything else through its type converter. False (and result null) when
        /// the text does not convert.
        /// </summary>
        public static bool StringToObject(string value, Type type, out object result, CultureInfo culture)
        {
            result = null;
            if (value == null || type == null)
            {
                return false;
            }

            try
            {
                var target = Nullable.GetUnderlyingType(type) ?? type;
                if (target == typeof(string))
                {
                    result = value;
                }
                else if (target.IsEnum)
                {
                    result = Enum.Parse(target, value.Trim(), true);
                }
                else if (typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(value.Trim(), target, culture ?? Invariant);
                }
                else
                {
                    var converter = TypeDescriptor.GetConverter(target);
                    if (!converter.CanConvertFrom(typeof(string)))
                    {
                        return false;
                    }

                    result = converter.ConvertFromString(null, culture ?? Invariant, value);
                }

                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        #endregion

        #region Checks

        /// <summary>
        /// A number written with an exponent: "1e5", "-2.5E-3".
        /// </summary>
        public static bool IsExponent(string value)
        {
            return value != null && Regex.IsMatch(value.Trim(), @"^[+-]?(\d+\.?\d*|\.\d+)[eE][+-]?\d+$");
        }

        public static bool IsContainInvalidFileNameChar(string fileName)
        {
            return fileName != null && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        }

        #endregion

        #region Paths

        /// <summary>
        /// The folder the program runs from, ending with a separator.
        /// </summary>
        public static string ApplicationFolder()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            return EndWithSeparator(folder);
        }

        /// <summary>
        /// Joins two folders with one separator between them and one at the end:
        /// ("C:\App\", @"\Configuration\") gives "C:\App\Configuration\".
        /// </summary>
        public static string CombineFolders(string folder, string subFolder)
        {
            var first = (folder ?? string.Empty).TrimEnd('\\', '/');
            var second = (subFolder ?? string.Empty).Trim('\\', '/');
            if (second.Length == 0)
            {
                return EndWithSeparator(first);
            }

            return EndWithSeparator(first.Length == 0 ? second : first + Path.DirectorySeparatorChar + second);
        }

        /// <summary>
        /// The nearest folder that exists, going up from path (taken relative to basePath when it
        /// is not rooted); empty when none does.
        /// </summary>
        public static string GetExistingDirectoryName(string path, string basePath)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = basePath;
            }

            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            try
            {
                if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(basePath))
                {
                    path = Path.Combine(basePath, path);
                }

                var current = Path.GetFullPath(path);
                while (!string.IsNullOrEmpty(current))
                {
                    if (Directory.Exists(current))
                    {
                        return current;
                    }

                    current = Path.GetDirectoryName(current);
                }
            }
            catch (Exception)
            {
                // A path with characters no file system accepts has no existing folder.
            }

            return string.Empty;
        }

        #endregion

        private static string StripHexPrefix(string value)
        {
            if (value == null)
            {
                return null;
            }

            var trimmed = value.Trim();
            return trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? trimmed.Substring(2) : trimmed;
        }

        private static string EndWithSeparator(string folder)
        {
            if (folder.Length > 0 && !folder.EndsWith("\\") && !folder.EndsWith("/"))
            {
                folder += Path.DirectorySeparatorChar;
            }

            return folder;
        }
    }
}
