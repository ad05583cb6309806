using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System;
using System.Collections.Generic;
using System.IO;
namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// Write Program file
    /// </summary>
    internal class ProgramWriter
    {
        string Path;
        byte[] data;
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramWriter"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="data">The data.</param>
        public ProgramWriter(string path, byte[] data)
        {
            Path = path;
            this.data = data;
        }
        /// <summary>
        /// Writes the program.
        /// </summary>
        public void WriteProgram(bool isSimpliq)
        {
            // Any existing file is removed before the program is decoded, so a failed read still
            // leaves no file.
            if (File.Exists(Path))
                File.Delete(Path);

            // The text segment address and length are read from offsets 12 and 16 of the buffer.
            uint start = BitConverter.ToUInt32(data, 12);
            uint leng = BitConverter.ToUInt32(data, 16);
            if (isSimpliq)
            {
                start = DataConverter.convertBig2LittelEndian(start);
                start = DataConverter.InvertSwap_4(start);

                leng = DataConverter.convertBig2LittelEndian(leng);
                leng = DataConverter.InvertSwap_4(leng);
            }

            // Zero or all-ones length means no stored program text and raises an exception.
            if (leng == 0 || leng == uint.MaxValue)
                throw new Exception("Program is in Release mode or not exist");
            string strData;
            if (isSimpliq)
            {
                strData = BinaryToStringSimpliq(start, leng);
            }
            else
            {
                strData = BinaryToStringGold(start, leng);
            }

            int index = -1;
            string strTable = string.Empty;
            //Configure Labels
            while ((index = strData.IndexOf('\n')) != -1)
            {
                // Once three or fewer characters remain, the loop stops and the rest is appended
                // as is.
                if (strData.Length < 3)
                    break;
                strTable += strData.Substring(0, index + 1);

                try
                {
                    // Remove throws when fewer than two characters follow the newline; the tail is
                    // then discarded.
                    strData = strData.Remove(0, index + 3);
                }
                catch (Exception)
                {
                    strData = string.Empty;
                    break;
                }
            }
            strTable += strData;

            strTable = strTable.TrimEnd();

            TextWriter txt = null;
            txt = new StreamWriter(Path);

            txt.Write(strTable);
            txt.Close();
        }

        /// <summary>
        /// Binaries to string gold.
        /// </summary>
        /// <param name="TextBackupSegAddr">The text backup seg addr.</param>
        /// <param name="TextBackupSegLeng">Leng of the text backup seg.</param>
        /// <returns></returns>
        private string BinaryToStringGold(uint TextBackupSegAddr, uint TextBackupSegLeng)
        {
            char valueHi, valueLow;
            string strData = string.Empty;
            // Text begins 82 bytes into the segment; each byte pair is stored swapped, so bytes
            // "eH" read as "He".
            for (uint i = TextBackupSegAddr + 82; i < TextBackupSegAddr + TextBackupSegLeng; i += 2)
            {
                //The TEXTbackup seg interpreted to 2 bytes per get all add 1 bytes and got the hight and low bytes 
                valueHi = (char)data[i];
                valueLow = (char)data[i + 1];
                //The text is inverted in the memory 
                strData += valueLow;
                strData += valueHi;
            }
            // For an odd length the last loop reads one byte beyond the segment and the extra
            // character is dropped.
            if (TextBackupSegLeng % 2 != 0)
                strData = strData.Substring(0, strData.Length - 1);
            return strData;
        }
        /// <summary>
        /// Binaries to string simpliq.
        /// </summary>
        /// <param name="TextBackupSegAddr">The text backup seg addr.</param>
        /// <param name="TextBackupSegLeng">Leng of the text backup seg.</param>
        /// <returns></returns>
        private string BinaryToStringSimpliq(uint TextBackupSegAddr, uint TextBackupSegLeng)
        {
            char value;
            string strData = string.Empty;

            // SimplIQ text is one byte per character with no swapping, after the same 82-byte
            // offset.
            uint addr = TextBackupSegAddr + 82;
            for (uint i = addr; i < TextBackupSegAddr + TextBackupSegLeng; ++i)
            {
                value = (char)data[i];
                strData += value;
            }

            return strData;
        }
    }
}
