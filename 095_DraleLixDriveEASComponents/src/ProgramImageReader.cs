/*
 * Reads a program image file, swaps every pair of bytes into Parameters, and computes a checksum
 * over the unswapped bytes. If the checksum calculation fails, it throws with the calculator's
 * error text.
 */
using System;
using System.IO;

namespace DraleLix.Drive.EASComponents
{
    class ProgramImageReader
    {
        public ProgramImageReader(string path)
        {
            _path = path;
            byte[] mram = System.IO.File.ReadAllBytes(_path);
            _parameters = new byte[mram.Length];
            byte[] swapped = new byte[2];
            int i;
            // Bytes 01 02 03 become 02 01 00: an odd trailing byte is not copied and stays zero.
            for (i = 0; i < mram.Length - 1; i += 2)
            {
                swapped[0] = mram[i + 1];
                swapped[1] = mram[i];
                _parameters[i] = swapped[0];
                _parameters[i + 1] = swapped[1]; // Little Endian	
            }
            _length = _parameters.Length;
            string error;
            if (!ProgramImgChecksumCalc.CalcChecksum(mram, out _checksum, out error))
                throw new Exception(error);
        }

        public int Checksum { get { return _checksum; } }

        public long ParametersLength { get { return _length; } }

        public byte[] Parameters { get { return _parameters; } }

        private string _path;

        private int _checksum;

        private long _length;

        private byte[] _parameters;
    }
}
