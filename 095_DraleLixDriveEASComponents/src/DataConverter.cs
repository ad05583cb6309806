using System;
using System.Globalization;
using System.Text;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Byte order, hex text and checksum helpers for the drive memory images.
    /// </summary>
    internal static class DataConverter
    {
        /// <summary>
        /// Two's complement of the 16-bit sum of the data taken as 16-bit words, so that words
        /// plus checksum add up to zero. bigEndian reads each pair high byte first (SimplIQ),
        /// otherwise low byte first (PlatDrive); an odd last byte counts as a word of its own.
        /// </summary>
        public static ushort CalcCheckSum(byte[] data, bool bigEndian)
        {
            ushort sum = 0;
            for (int i = 0; i < data.Length; i += 2)
            {
                ushort word;
                if (i + 1 >= data.Length)
                    word = data[i];
                else if (bigEndian)
                    word = (ushort)((data[i] << 8) | data[i + 1]);
                else
                    word = (ushort)((data[i + 1] << 8) | data[i]);
                sum += word;
            }
            return (ushort)(~sum + 1);
        }

        /// <summary>
        /// CRC-16 (polynomial 0x1021, most significant bit first) over the whole buffer, starting
        /// from the given seed.
        /// </summary>
        public static int Crc16bitFull(byte[] data, int seed)
        {
            ushort crc = (ushort)seed;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// Each byte as two upper-case hex digits, e.g. {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string ConvertFromBinHexFormat(byte[] data)
        {
            var sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>
        /// Two hex digits per byte; a trailing odd digit is ignored.
        /// </summary>
        public static byte[] ConvertFromHexBinFormatToByteArray(string hex)
        {
            var result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Reads a drive value written in hex ("0x..."), unsigned or signed decimal; a negative
        /// value keeps its 32-bit pattern. Throws on anything else.
        /// </summary>
        public static uint ParseAnyFormatToUint(string value)
        {
            value = value.Trim();
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return uint.Parse(value.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            uint unsigned;
            if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out unsigned))
                return unsigned;
            return unchecked((uint)int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Swaps the two 16-bit halves: bytes 0,1,2,3 become 2,3,0,1.
        /// </summary>
        public static uint InvertSwap_4(uint value)
        {
            return (value << 16) | (value >> 16);
        }

        public static int InvertSwap_4(int value)
        {
            return unchecked((int)InvertSwap_4((uint)value));
        }

        /// <summary>
        /// Swaps the 16-bit halves of every 4-byte group; a trailing partial group stays.
        /// </summary>
        public static byte[] InvertSwap_4(byte[] data)
        {
            var result = (byte[])data.Clone();
            for (int i = 0; i + 3 < result.Length; i += 4)
            {
                result[i] = data[i + 2];
                result[i + 1] = data[i + 3];
                result[i + 2] = data[i];
                result[i + 3] = data[i + 1];
            }
            return result;
        }

        /// <summary>Reverses the byte order.</summary>
        public static ushort convertBig2LittelEndian(ushort value)
        {
            return (ushort)((value << 8) | (value >> 8));
        }

        public static short convertBig2LittelEndian(short value)
        {
            return unchecked((short)convertBig2LittelEndian((ushort)value));
        }

        public static uint convertBig2LittelEndian(uint value)
        {
            return (value >> 24) | ((value >> 8) & 0xFF00) | ((value << 8) & 0xFF0000) | (value << 24);
        }

        public static int convertBig2LittelEndian(int value)
        {
            return unchecked((int)convertBig2LittelEndian((uint)value));
        }
    }

    /// <summary>
    /// Culture-independent number text for drive commands and replies.
    /// </summary>
    internal static class StringConverter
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

        public static string ToString(char value)
        {
            return value.ToString();
        }

        public static string ToString(bool value)
        {
            return value.ToString(Invariant);
        }

        /// <summary>
        /// "R" keeps every digit, so the text reads back to the same number.
        /// </summary>
        public static string ToString(double value)
        {
            return value.ToString("R", Invariant);
        }

        public static ushort ParseUint16(string value)
        {
            return ushort.Parse(value, NumberStyles.Integer, Invariant);
        }

        public static uint ParseUint32(string value)
        {
            return uint.Parse(value, NumberStyles.Integer, Invariant);
        }

        /// <summary>
        /// A hex reply ("0x" prefix and "h" suffix optional) as a number; 0 when it does not parse.
        /// </summary>
        public static uint HexToDecimal(string value)
        {
            uint result;
            value = (value ?? string.Empty).Trim();
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(2);
            if (value.EndsWith("h", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(0, value.Length - 1);
            uint.TryParse(value, NumberStyles.AllowHexSpecifier, Invariant, out result);
            return result;
        }

        public static bool TryParseBool(string value, out bool result)
        {
            return bool.TryParse(value == null ? null : value.Trim(), out result);
        }

        public static bool TryParseInt32(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.Integer, Invariant, out result);
        }

        public static bool TryParseInt64(string value, out long result)
        {
            return long.TryParse(value, NumberStyles.Integer, Invariant, out result);
        }
    }
}
