/*
 * Loads a parameter image file with the bytes of each two-byte word swapped, and a checksum taken
 * from CompileStat.txt in the same folder.
 */
namespace SyreLio.Communication.Base
{
    using System;
    using System.IO;

    using SyreLio.Core.Base.Strings;

    public class ImageReader
    {
        public ImageReader(string path)
        {
            this._path = path;
            this._statpath = Path.Combine(Path.GetDirectoryName(this._path), "CompileStat.txt");
            // If either file is missing, Parameters stays null, ParametersLength 0 and Checksum 0.
            if ((!File.Exists(this._path)) || (!File.Exists(this._statpath)))
            {
                this._length = 0;
                this._parameters = null;
                return;
            }
            StreamReader sr = new StreamReader(this._statpath);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Each line containing "Pass" overwrites the checksum with the hex text after that
                // line's last 'x', so the last such line wins.
                if (line.IndexOf("Pass") != -1)
                {
                    string checkSumText = line.Substring(line.LastIndexOf('x') + 1);
                    this._checksum = StringHelper.ParseHexInt32(checkSumText);
                }
            }

            sr.Close();
            sr = null;
            byte[] buffer = File.ReadAllBytes(this._path);
            this._parameters = new byte[buffer.Length];
            byte[] temp = new byte[2];
            // Swaps each byte pair, so 01 02 03 04 becomes 02 01 04 03; with an odd length the
            // final byte is not copied and stays 0, so 01 02 03 becomes 02 01 00.
            for (int i = 0; i < buffer.Length - 1; i = i + 2)
            {
                temp[0] = buffer[i + 1];
                temp[1] = buffer[i];
                this._parameters[i] = temp[0];
                this._parameters[i + 1] = temp[1];
            }

            this._length = this._parameters.Length;
        }

        public int Checksum
        {
            get { return this._checksum; }
        }

        public long ParametersLength
        {
            get { return this._length; }
        }

        public byte[] Parameters
        {
            get { return this._parameters; }
        }

        private string _path;
        private string _statpath;
        private int _checksum;
        private long _length;
        private byte[] _parameters;
    }
}
