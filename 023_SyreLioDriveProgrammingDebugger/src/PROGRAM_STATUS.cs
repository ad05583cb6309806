/*
 * Parses the drive's program status answer, five 4-character hex fields, into status, error code,
 * program counter, base pointer and stack pointer. ToString formats these values with resource
 * labels for display. GetStackCommand reads StackPointer to decide how many stack entries to
 * fetch.
 */
using SyreLio.Core.Base.Strings;

namespace SyreLio.DriveProgramming.Debugger
{
    public class PROGRAM_STATUS
    {
        short _shStatus;
        public short Status
        {
            get { return _shStatus; }
        }

        short _shErrorCode;
        public short ErrorCode
        {
            get { return _shErrorCode; }
        }
        ushort _uProgramCounter;
        public ushort ProgramCounter
        {
            get { return _uProgramCounter; }
        }

        ushort _uBasePointer;
        public ushort BasePointer
        {
            get { return _uBasePointer; }
        }

        ushort _uStackPointer;
        public ushort StackPointer
        {
            get { return _uStackPointer; }
        }
        /// <summary>
        /// Joins the five labelled values in field order; the last line has no separator after it.
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;
            ret +=Properties.Resources.Status+ StringHelper.ToString(Status) + "\\r\\n";
            ret += Properties.Resources.Error_Code+ StringHelper.ToString(ErrorCode) + "\\r\\n";
            ret += Properties.Resources.Program_Counter+ StringHelper.ToString(ProgramCounter) + "\\r\\n";
            ret += Properties.Resources.Base_Pointer + StringHelper.ToString(BasePointer) + "\\r\\n";
            ret += Properties.Resources.Stack_Pointer + StringHelper.ToString(StackPointer);
            return ret;
        }
        /// <summary>
        /// Needs at least 20 characters and reads them as five fields: Status 0–3, ErrorCode 4–7,
        /// ProgramCounter 8–11, BasePointer 12–15 and StackPointer 16–19. For example,
        /// "0001000000200010000C" gives ProgramCounter 32, BasePointer 16 and StackPointer 12.
        /// </summary>
        public bool LoadFromString(string str)
        {
             if (str.Length < 5 * 4)
                return false;

            string t = "";
            
            for (int i = 0; i < 5; i++)
            {
                t = "";
                // Each pass takes the i-th 4-character block, so pass 3 reads characters 12–15.
                t = str.Substring(i * 4, 4);
                switch (i)
                {
                    case 0:
                        {
                            // Status and ErrorCode are parsed as signed 16-bit values, while the
                            // three pointer fields are parsed as unsigned.
                            short s = StringHelper.ParseHexInt16(t);
                            _shStatus = s;
                            break;
                        }
                    case 1:
                        {
                            short s = StringHelper.ParseHexInt16(t);
                            _shErrorCode = s;
                            break;
                        }
                    case 2:
                        {
                            ushort us = StringHelper.ParseHexUint16(t);
                            _uProgramCounter = us;
                            break;
                        }
                    case 3:
                        {
                            ushort us = StringHelper.ParseHexUint16(t);
                            _uBasePointer = us;
                            break;
                        }
                    case 4:
                        {
                            ushort us = StringHelper.ParseHexUint16(t);
                            _uStackPointer = us;
                            break;
                        }
                }
            }

            return true;
        }
    }
}
