/*
 * Computes a checksum over a program image that is split into fixed-size sections. The section
 * size comes from the first four bytes and the program size from offset 44, and both are
 * byte-swapped within each 16-bit half. Each section is summed as 16-bit big-endian words and then
 * negated. The per-section results are added, and the total is negated and swapped again. Any
 * exception, such as an image too short to hold both header fields, yields false with an error
 * message.
 */
using System;
using System.Linq;

namespace DraleLix.Drive.EASComponents
{
    public static class ProgramImgChecksumCalc
    {
        public static bool CalcChecksum(byte[] dataToCalculate, out int checksum, out string error)
        {
            checksum = 0;
           
            try
            {
                var sectionSize = swap(BitConverter.ToInt32(dataToCalculate, 0));//0x00
                var programSize = swap(BitConverter.ToUInt32(dataToCalculate, 44));//0x2c
                int sectionOffset = 0;
                // Sections repeat until the offset reaches the program size; a section size that
                // is not positive would never advance, so it is reported as a failure.
                if (sectionSize <= 0 && programSize > 0)
                {
                    error = "Failed to calculate checksum";
                    return false;
                }
                while (sectionOffset < programSize)
                {
                    // The last section can be shorter than sectionSize, because Take stops at the
                    // end of the array.
                    var currentSection = dataToCalculate.Skip(sectionOffset).Take(sectionSize).ToArray();
                    short currCheckSum = CalcCheckSumInternal(currentSection, currentSection.Length, 2);
                    checksum += (ushort)currCheckSum;
                    sectionOffset += sectionSize;
                }
                // Two's-complement negation, the same as -checksum.
                checksum = ~checksum + 1;
                checksum = swap(checksum);
            }
            catch(Exception)
            {
                error = "Failed to calculate checksum";
                return false;
            }
            error = null;
            return true;
        }

        /// <summary>
        /// Packs nBytes consecutive bytes into each word, high byte first, and an odd trailing byte
        /// forms a word of its own. For example, bytes 01 02 03 04 give the words 0x0102 and
        /// 0x0304, their sum is 0x0406, and the result is 65536 - 0x0406 = 0xFBFA.
        /// </summary>
        private static short CalcCheckSumInternal(byte[] buffer, int len, int nBytes)
        {
            ushort elem;
            short i, j;
            ushort checkSum = 0;
            i = 0;

            while (len > 0)
            {
                elem = 0;
                j = 0;
                while (j < nBytes && len > 0)
                {
                    elem = (ushort)(elem << 8 | buffer[i]);
                    j++;
                    len--;
                    i++;
                }
                checkSum += elem;
            }
            return ((short)(65536 - checkSum));
        }

        /// <summary>
        /// Exchanges the two bytes inside each 16-bit half, so bytes A B C D become B A D C.
        /// </summary>
        private static uint swap(uint value)
        {
            byte[] swapped = new byte[4];
            byte[] bytes = BitConverter.GetBytes(value);
            swapped[0] = bytes[1];
            swapped[1] = bytes[0];
            swapped[2] = bytes[3];
            swapped[3] = bytes[2];
            return BitConverter.ToUInt32(swapped, 0);
        }

        private static int swap(int value)
        {
            byte[] swapped = new byte[4];
            byte[] bytes = BitConverter.GetBytes(value);
            swapped[0] = bytes[1];
            swapped[1] = bytes[0];
            swapped[2] = bytes[3];
            swapped[3] = bytes[2];
            return BitConverter.ToInt32(swapped, 0);
        }
    }
}
