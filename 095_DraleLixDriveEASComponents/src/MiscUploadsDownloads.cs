/*
 * Holds helpers that build drive upload commands and convert between hex text, numbers and bytes
 * for the upload and download workers. PARAMHEADER_STRUCT mirrors the 6-byte parameter header,
 * which SimpliqUploadWorker marshals from raw bytes, and it can turn that header back into bytes.
 * The PlatDrive builders pack a byte size, a binary-mode flag and a 23-bit address into one 32-bit
 * value written as hex. The Gold builder places address and size bits into a 32-bit word written
 * in decimal. The parsing helpers strip an optional 0x prefix and parse with the invariant
 * culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
      /// <summary>
      /// Sequential layout lets Marshal.PtrToStructure fill the three 16-bit fields in declaration
      /// order from a 6-byte buffer. Size() must stay in step with this field layout.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
    internal struct PARAMHEADER_STRUCT
    {
        public UInt16 length;
        public UInt16 real_cs;
        public UInt16 cs;

        public static UInt32 Size()
        {
            return 6;
        }

        public byte[] ToByteArray()
        {
            // Each field becomes two bytes in BitConverter's host byte order, at offsets 0, 2 and
            // 4, in the order length, real_cs, cs.
            byte[] bytesData = new byte[6];
            
            //length
            byte[] tempBuff = BitConverter.GetBytes(this.length);
            bytesData[0] = tempBuff[0];
            bytesData[1] = tempBuff[1];
            //real_cs
            tempBuff = BitConverter.GetBytes(this.real_cs);
            bytesData[2] = tempBuff[0];
            bytesData[3] = tempBuff[1];
            //cs
            tempBuff = BitConverter.GetBytes(this.cs);
            bytesData[4] = tempBuff[0];
            bytesData[5] = tempBuff[1];
            return bytesData;
        }
    }

    public struct PlatDriveUploadCommand 
    {
        public TitanUploadTypes uploadType;
        public UInt32 addr;
        public UInt16 size;
        public bool BinaryFormat;
        public string GetCommandText()
        {
            // Bit layout: size in bits 24 and up, the binary flag in bit 23, the address in bits
            // 0-22. Example: size 16 with binary set gives 33 after the flag and 0x10800000 after
            // the shift, and addr 0x1000 then gives UL[n]=0x10801000. Only the low 8 bits of size
            // survive the 32-bit shift. addr is added, not masked, so it must fit in 23 bits to
            // keep the flag and size intact.
            UInt32 cmdVal = 0;

            cmdVal += size;         // Byte Size
            cmdVal <<= 1;           
            
            if (BinaryFormat)
                cmdVal += 1;          // Bianry Mode Indication
            
            cmdVal <<= 23;          
            cmdVal += addr;        // 23 Bit Address

            // The integer value of uploadType becomes the bracket index.
            return String.Format("UL[{0}]={1}{2}",
                (int)uploadType,
                "0x",
                cmdVal.ToString("X"));
        }
    }

    internal static class UploadDownloadHelper
    {
        internal static string CreateGoldUploadCmd(UInt32 addr, UInt16 size)
        {
            // Every address bit is copied first, and then bits 20-27 are overwritten by the low 8
            // bits of size. Example: addr 0x100 with size 0x10 gives 0x01000100, written as
            // UL=16777472.
            BitArray cmdVal = new BitArray(32);
            cmdVal.SetAll(false);
            BitArray bitaddr = new BitArray(new int[] { (int)addr });
            BitArray  bitSize = new BitArray(new int[] { (int)size });

            //Address
            int i = 0;
            for (; i < bitaddr.Length; i++)
                cmdVal.Set(i, bitaddr.Get(i));
            //Size
            i = 20;
            for (; i < 28; i++)
                cmdVal.Set(i, bitSize.Get(i - 20));

            int[] newVal = new int[1];
            cmdVal.CopyTo(newVal, 0);
            // The word is read back as a signed int, so a set bit 31 prints as a negative number.
            return "UL=" + ConvertToStringWithCulture(newVal[0]);
        }

        internal static string CreatePlatDriveUploadCmd(TitanUploadTypes uploadType, UInt32 addr, UInt16 size, bool BinaryFormat)
        {
            // Uses the same packing and the same size and address limits as
            // PlatDriveUploadCommand.GetCommandText.
            UInt32 cmdVal = 0;

            cmdVal += size;         // Byte Size
            cmdVal <<=   1;   
            if(BinaryFormat)
                cmdVal += 1;          // Bianry Mode Indication
            cmdVal <<= 23;
            cmdVal +=   addr;       // 23 Bit Address

            return String.Format("UL[{0}]={1}{2}",
                (int)uploadType,
                "0x",
                cmdVal.ToString("X"));
        }

        internal static string ConvertToStringWithCulture(object value)
        {
            // Only double and float are formatted with the invariant culture, which gives a '.'
            // decimal separator. Every other value uses its own ToString().
            string strVal = string.Empty;
            if (value is double)
                strVal = ((double)value).ToString(CultureInfo.InvariantCulture);
            else if (value is float)
                strVal = ((float)value).ToString(CultureInfo.InvariantCulture);
            else
                strVal = value.ToString();

            return strVal;
        }

        internal static byte[] ConvertFromHexBinFormatToByteArray(string sHexBinData)
        {
            
            // Reads two characters per byte, e.g. "0A1F" becomes {0x0A, 0x1F}. An odd trailing
            // character is ignored, and a pair that is not hex makes the parse throw.
            Byte[] tempData = new Byte[sHexBinData.Length / 2];
            int i;
            for (i = 0; (i < (sHexBinData.Length / 2)); i++)
            {
                string hex = sHexBinData.Substring(i * 2, 2);
                short currAns = UploadDownloadHelper.ParseHexInt16(hex);
                tempData[i] = Convert.ToByte(currAns);
            }

            return tempData;
        }

        internal static Int16 ParseHexInt16(string str)
        {
            str = NormalizeHexString(str);
            return Int16.Parse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        internal static string NormalizeHexString(string str)
        {
            // The prefix check ignores case, so both 0x and 0X are removed. A string without the
            // prefix comes back unchanged.
            if (!str.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                return str;
            return str.Substring(2); // remove leading 0x
        }

        internal static bool TryParseHexInt32(string str, out Int32 val)
        {
            str = NormalizeHexString(str);
            // Returns false instead of throwing on invalid input. Hex values above 0x7FFFFFFF
            // parse as negative Int32 values, e.g. FFFFFFFF gives -1.
            return Int32.TryParse(str,
                                  NumberStyles.HexNumber,
                                  CultureInfo.InvariantCulture,
                                  out val);
        }

        internal static string ToString(Int32 val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        internal static void HexStrToDecimal(ref string Input)
        {
            Int32 val;
            // Drops the last character before parsing, e.g. "1Fh" becomes "31". If the rest is not
            // hex, Input keeps its old value.
            if (!TryParseHexInt32(Input.Substring(0, Input.Length - 1), out val))
                return;
            Input = ToString((val));
        }

        internal static UInt32 ParseUint32(string str)
        {
            // NumberStyles.Any also accepts forms such as surrounding whitespace and group
            // separators, read with the invariant culture. Text that cannot be parsed throws.
            return UInt32.Parse(str, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        internal static UInt16 ParseHexUint16(string str)
        {
            str = NormalizeHexString(str);
            return UInt16.Parse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
