/*
 * Parses the drive's error status answer, a run of three 4-character hex fields, into a last error
 * code, a program counter and a program error counter.
 */
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger
{
    public class ERROR_STATUS
    {
        short _shLastError;
        public short LastError
        {
            get { return _shLastError; }
        }
        ushort _uProgramCounter;
        public ushort ProgramCounter
        {
            get { return _uProgramCounter; }
        }

        ushort _uProgramErrorCounter;
        public ushort ProgramErrorCounter
        {
            get { return _uProgramErrorCounter; }
        }

        /// <summary>
        /// Needs at least 12 characters and ignores anything after them. For example,
        /// "000A00100002" gives LastError 10, ProgramCounter 16 and ProgramErrorCounter 2.
        /// Characters 0–3 are read as signed and the other two fields as unsigned.
        /// </summary>
        public bool LoadFromString(string str)
        {
             if (str.Length < 3 * 4)
                return false;

            string t = "";
            
            for (int i = 0; i < 3; i++)
            {
                t = "";
                t = str.Substring(i * 4, 4);
                switch (i)
                {
                    case 0:
                        {
                            short s = StringHelper.ParseHexInt16(t);
                            _shLastError = s;
                            break;
                        }
                    case 1:
                        {
                            ushort us = StringHelper.ParseHexUint16(t);
                            _uProgramCounter = us;
                            break;
                        }
                    case 2:
                        {
                            ushort us = StringHelper.ParseHexUint16(t);
                            _uProgramErrorCounter = us;
                            break;
                        }
                }
            }

            return true;
        }
    }
}
