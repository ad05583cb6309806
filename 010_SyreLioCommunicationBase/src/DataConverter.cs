/*
 * Static helpers for wire data. They compute a 16-bit two's-complement checksum over byte or sbyte
 * buffers, swap byte order in 16-, 32- and 64-bit integers, and convert between byte data and hex
 * text. The methods share no state. Each swap takes the value's bytes from BitConverter and reads
 * them back in the same host order, so swap results are the same on any host. The hex text of
 * multi-byte numbers follows the host's byte order.
 */
using System;
using System.Text;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Data converter class for collecting utility methods for data conversion.
    /// </summary>
    public class DataConverter
    {
        /// <summary>
        /// Forms big-endian 16-bit words from consecutive byte pairs (on a little-endian host,
        /// BitConverter reads tempBytes[1] as the high byte) and adds them modulo 65536. It returns
        /// the two's complement of the sum, so sum plus checksum is 0 modulo 65536. For example,
        /// {0x01, 0x02, 0x03} gives 0x0102 + 0x0003 = 0x0105 and a checksum of 0x10000 − 0x0105 =
        /// 0xFEFB. Only the first length bytes are used, and length must not exceed the array size.
        /// </summary>
        public static ushort CalcCheckSum(byte[] strData, uint length)
        {
            ushort retVal = 0;
            byte[] tempBytes = new byte[2];
            tempBytes.Initialize();
            for (int i = 0; i < length; i += 2)
            {
                tempBytes[1] = 0;
                tempBytes[0] = 0;
                // An odd final byte has no partner and is added as the low byte, that is, as the
                // word 0x00nn.
                if (((i + 1) >= (int)length))
                {
                    tempBytes[0] = strData[i];
                }
                else
                {
                    tempBytes[1] = strData[i];
                    tempBytes[0] = strData[i + 1];

                }
                retVal += BitConverter.ToUInt16(tempBytes, 0);
            }

            // A zero sum gives 0x10000, which the cast to ushort turns back into 0.
            return (ushort)(0x0000FFFF + 1 - (uint)retVal);

            
        }

        /// <summary>
        /// Uses the same algorithm for signed buffers; each sbyte is cast to byte, keeping its bit
        /// pattern, before summing.
        /// </summary>
        public static ushort CalcCheckSum(sbyte[] strData, uint length)
        {
            ushort retVal = 0;
            byte[] tempBytes = new byte[2];
            tempBytes.Initialize();
            for (int i = 0; i < length; i += 2)
            {
                // Initialize does nothing on a byte array, so byte 1 is cleared explicitly; an odd
                // final byte is then read as the low byte of a word, as in the byte[] overload.
                tempBytes.Initialize();
                tempBytes[1] = 0;
                if (((i + 1) >= length))
                {
                    tempBytes[0] = (byte)strData[i];
                }
                else
                {
                    tempBytes[1] = (byte)strData[i];
                    tempBytes[0] = (byte)strData[i + 1];
                    
                }
                retVal += BitConverter.ToUInt16(tempBytes, 0);
            }

            return (ushort)(0x0000FFFF + 1 - (int)retVal);
        }
        /// <summary>
        /// Reverse data byte (Big endian to little endian conversion)
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public static Int16 InvertSwap_2(Int16 Input)
        {
            // Swaps the two bytes, so 0x1234 becomes 0x3412.
            byte[] tempByte = BitConverter.GetBytes(Input);
            byte[] tempNegByte = new byte[tempByte.Length];

            tempNegByte[0] = tempByte[1];
            tempNegByte[1] = tempByte[0];
            return BitConverter.ToInt16(tempNegByte, 0);

        }
        public static UInt16 InvertSwap_2(UInt16 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);
            byte[] tempNegByte = new byte[tempByte.Length];

            tempNegByte[0] = tempByte[1];
            tempNegByte[1] = tempByte[0];
            return BitConverter.ToUInt16(tempNegByte, 0);
        }
        /// <summary>
        /// Swaps the two 16-bit halves but keeps the byte order inside each half: 0x11223344
        /// becomes 0x33441122, not the full reversal 0x44332211 that convertBig2LittelEndian gives.
        /// </summary>
        public static Int32 InvertSwap_4(Int32 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);
            byte[] tempNegByte = new byte[tempByte.Length];

            tempNegByte[2] = tempByte[0];
            tempNegByte[3] = tempByte[1];
            tempNegByte[0] = tempByte[2];
            tempNegByte[1] = tempByte[3];

            return BitConverter.ToInt32(tempNegByte, 0);
        }
        /// <summary>
        /// Applies the same half swap to unsigned values.
        /// </summary>
        public static UInt32 InvertSwap_4(UInt32 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);
            byte[] tempNegByte = new byte[tempByte.Length];

            tempNegByte[2] = tempByte[0];
            tempNegByte[3] = tempByte[1];
            tempNegByte[0] = tempByte[2];
            tempNegByte[1] = tempByte[3];

            return BitConverter.ToUInt32(tempNegByte, 0);
        }
        /// <summary>
        /// Reverse data byte (Big endian to little endian conversion)
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public static Int16 convertBig2LittelEndian(Int16 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);

            byte[] tempNegByte = new byte[tempByte.Length];
            // Writes byte i to the mirrored position, reversing all bytes: 0x1234 becomes 0x3412.
            for (int i = 0; i < tempByte.Length; i++)
            {
                tempNegByte[tempNegByte.Length - 1 - i] = tempByte[i];
            }
            return BitConverter.ToInt16(tempNegByte, 0);

        }
        public static UInt16 convertBig2LittelEndian(UInt16 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);

            byte[] tempNegByte = new byte[tempByte.Length];
            for (int i = 0; i < tempByte.Length; i++)
            {
                tempNegByte[tempNegByte.Length - 1 - i] = tempByte[i];
            }
            return BitConverter.ToUInt16(tempNegByte, 0);
        }
        public static Int32 convertBig2LittelEndian(Int32 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);

            byte[] tempNegByte = new byte[tempByte.Length];
            // For 32 bits, the full reversal turns 0x11223344 into 0x44332211.
            for (int i = 0; i < tempByte.Length; i++)
            {
                tempNegByte[tempNegByte.Length - 1 - i] = tempByte[i];
            }
            return BitConverter.ToInt32(tempNegByte, 0);
        }
        public static UInt32 convertBig2LittelEndian(UInt32 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);

            byte[] tempNegByte = new byte[tempByte.Length];
            for (int i = 0; i < tempByte.Length; i++)
            {
                tempNegByte[tempNegByte.Length - 1 - i] = tempByte[i];
            }
            return BitConverter.ToUInt32(tempNegByte, 0);
        }

        /// <summary>
        /// Reverses all eight bytes the same way.
        /// </summary>
        public static Int64 convertBig2LittelEndian(Int64 Input)
        {
            byte[] tempByte = BitConverter.GetBytes(Input);

            byte[] tempNegByte = new byte[tempByte.Length];
            for (int i = 0; i < tempByte.Length; i++)
            {
                tempNegByte[tempNegByte.Length - 1 - i] = tempByte[i];
            }
            return BitConverter.ToInt64(tempNegByte, 0);
        }

        /// <summary>
        /// Reads two characters per byte, so "0A1F" gives {0x0A, 0x1F}. An odd trailing character
        /// is dropped, and an empty string gives an empty array.
        /// </summary>
        public static byte[] ConvertFromHexBinFormatToByteArray(string sHexBinData)
        {
            byte[] byteArray = new byte[sHexBinData.Length / 2];

            for (int i = 0; i < (sHexBinData.Length / 2); i++)
            {
                string sTemp = sHexBinData.Substring(i * 2, 2);
                Int16 sConvertedTemp = StringHelper.ParseHexInt16(sTemp);
                byteArray[i] = Convert.ToByte(sConvertedTemp);
            }

            return byteArray;
        }
        /// <summary>
        /// Produces exactly two characters per byte by padding a single hex digit with a leading
        /// zero, so {0x05, 0x10} becomes "0510".
        /// </summary>
        public static string ConvertFromBinHexFormat(byte[] arr)
        {
            string s = "";
            for (int i = 0; i < arr.Length; i++)
            {
                string temp = StringHelper.ToString(arr[i], "X");
                if (temp.Length < 2)
                    s += "0" + temp;
                else
                    s += temp;
            }
            return s;
        }
        /// <summary>
        /// Applies the same two-character padding to signed bytes.
        /// </summary>
        public static string ConvertFromBinHexFormat(sbyte[] arr)
        {
            string s = "";
            for (int i = 0; i < arr.Length; i++)
            {
                string temp = StringHelper.ToString(arr[i], "X");
                if (temp.Length < 2)
                    s += "0" + temp;
                else
                    s += temp;
            }
            return s;
        }
        #region CovertFromBinHexFromat to string
        /// <summary>
        /// Single-byte version of the same padding: 0x05 becomes "05".
        /// </summary>
        public static string ConvertFromBinHexFormat(byte val)
        {
            string s = "";
            string temp = StringHelper.ToString(val, "X");
            if (temp.Length < 2)
                s += "0" + temp;
            else
                s += temp;

            return s;
        }
        /// <summary>
        /// the HEX representation of number will be aligned to half byte
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ConvertFromBinHexFormat(UInt16 val)
        {
            // Bytes come out in BitConverter order, so on a little-endian host 0x0102 gives
            // "0201", least significant byte first. The width is always four characters.
            byte[] tempArr = BitConverter.GetBytes(val);
            return ConvertFromBinHexFormat(tempArr);
        }
        /// <summary>
        /// the HEX representation of number will be aligned to half byte
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ConvertFromBinHexFormat(Int32 val)
        {
            // Always eight characters, with bytes in host order: on a little-endian host,
            // 0x00000010 gives "10000000".
            byte[] tempArr = BitConverter.GetBytes(val);
            return ConvertFromBinHexFormat(tempArr);
        }
        /// <summary>
        /// the HEX representation of number will be aligned to half byte
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ConvertFromBinHexFormat(UInt32 val)
        {
            // Same eight-character, host-order layout for unsigned values.
            byte[] tempArr = BitConverter.GetBytes(val);
            return ConvertFromBinHexFormat(tempArr);
        }
        #endregion
    }
}
