using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DraleLix.Drive.EASComponents.Utils
{
    /// <summary>
    /// Culture-independent number text conversions for drive commands and replies.
    /// </summary>
    public static class StringHelper
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static string ToString(IFormattable value)
        {
            return value.ToString(null, Invariant);
        }

        public static string ToString(IFormattable value, string format)
        {
            return value.ToString(format, Invariant);
        }

        /// <summary>
        /// The bytes as characters, one per byte.
        /// </summary>
        public static string ToString(byte[] data)
        {
            if (data == null)
                return string.Empty;
            var sb = new StringBuilder(data.Length);
            foreach (var b in data)
                sb.Append((char)b);
            return sb.ToString();
        }

        public static int ParseInt32(string value)
        {
            return int.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static short ParseInt16(string value)
        {
            return short.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static float ParseFloat(string value)
        {
            return float.Parse(value, NumberStyles.Float, Invariant);
        }

        public static int ParseHexInt32(string value)
        {
            return int.Parse(StripHexPrefix(value), NumberStyles.AllowHexSpecifier, Invariant);
        }

        public static bool TryParseIntegerInt32(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Invariant, out result);
        }

        public static bool TryParseFloat(string value, out float result)
        {
            return float.TryParse(value, NumberStyles.Float, Invariant, out result);
        }

        public static bool TryParseFloat(string value, NumberStyles styles, out float result)
        {
            return float.TryParse(value, styles, Invariant, out result);
        }

        /// <summary>
        /// True for a number written with an exponent, such as "1.5e3" or "-2E-4".
        /// </summary>
        public static bool IsExponent(string value)
        {
            return value != null && Regex.IsMatch(value.Trim(), @"^[+-]?(\d+\.?\d*|\.\d+)[eE][+-]?\d+$");
        }

        private static string StripHexPrefix(string value)
        {
            if (value == null)
                return null;
            value = value.Trim();
            return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? value.Substring(2) : value;
        }
    }
}
