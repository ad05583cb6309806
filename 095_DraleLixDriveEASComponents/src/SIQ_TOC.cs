using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DraleLix.Drive.EASComponents
{
    /// <summary>
    /// The TOC of the Gold 5 file- without the factory code partition
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SIQ_TOC
    {
        /// <summary>
        /// Size of this structure, in bytes
        /// </summary>
        /// <returns>Size, in bytes, of this structure</returns>
        public static uint Size()
        {
            // Hard-coded to match the Pack = 1 layout: 20 UInt16 text fields are 40 bytes, three
            // binary pairs are 12, two UInt32/UInt16 pairs are 12, the reserve string is 16 and
            // the three partition starts are 12, which gives 92. Changing any field's type or
            // count needs this value changed too.
            return 92;
        }

        /// <summary>
        /// Start of version.h, text personality
        /// </summary>
        public UInt16 StartText1;
        /// <summary>
        /// length of version.h, text personality
        /// </summary>
        public UInt16 LengthText1; 
        /// <summary>
        /// Start of MenemTab.h, text personality
        /// </summary>
        public UInt16 StartText2;
        /// <summary>
        /// length of MenemTab.h, text personality
        /// </summary>
        public UInt16 LengthText2; 
        /// <summary>
        /// Start of OpCod.h, text personality
        /// </summary>
        public UInt16 StartText3;
        /// <summary>
        /// length of OpCod.h, text personality
        /// </summary>
        public UInt16 LengthText3; 
        /// <summary>
        /// Start of Sys_funcs.h, text personality
        /// </summary>
        public UInt16 StartText4;
        /// <summary>
        /// length of Sys_funcs.h, text personality
        /// </summary>
        public UInt16 LengthText4; 
        /// <summary>
        /// Start of Flags.h, text personality
        /// </summary>
        public UInt16 StartText5;
        /// <summary>
        /// length of Flags.h, text personality
        /// </summary>
        public UInt16 LengthText5; 
        /// <summary>
        /// Start of Vectors.ini, text personality
        /// </summary>
        public UInt16 StartText6;
        /// <summary>
        /// length of Vectors.ini, text personality
        /// </summary>
        public UInt16 LengthText6; 
        /// <summary>
        /// Start of CompilerSetup.ini, text personality
        /// </summary>
        public UInt16 StartText7;
        /// <summary>
        /// length of CompilerSetup.ini, text personality
        /// </summary>
        public UInt16 LengthText7;
        /// <summary>
        /// Start of Text 10, text personality
        /// </summary>
        public UInt16 StartText8;
        /// <summary>
        /// length of Text 10, text personality
        /// </summary>
        public UInt16 LengthText8; 
        /// <summary>
        /// Start of Text 9, text personality
        /// </summary>
        public UInt16 StartText9;
        /// <summary>
        /// length of Text 9, text personality
        /// </summary>
        public UInt16 LengthText9;
        /// <summary>
        /// Start of Text 10, text personality
        /// </summary>
        public UInt16 StartText10;
        /// <summary>
        /// length of Text 10, text personality
        /// </summary>
        public UInt16 LengthText10; 
        /// <summary>
        /// Start of the Serial number, binary personality
        /// </summary>
        public UInt16 StartBinary1;
        /// <summary>
        /// length of the Serial number, binary personality
        /// </summary>
        public UInt16 LengthBinary1; 
        /// <summary>
        /// Start of the _PCSS, _PMSS, _PVSS, _PASS, _PHMF and _PHEC system administration fields, binary personality
        /// </summary>
        public UInt16 StartBinary2;
        /// <summary>
        /// length of the _PCSS, _PMSS, _PVSS, _PASS, _PHMF and _PHEC system administration fields, binary personality
        /// </summary>
        public UInt16 LengthBinary2; 
        /// <summary>
        /// Start of the _YPOL, _YINCA, _YINC, _YERR, _YOUT and _YBIN non-scalar control variables, binary personality
        /// </summary>
        public UInt16 StartBinary3;
        /// <summary>
        /// length of the _YPOL, _YINCA, _YINC, _YERR, _YOUT and _YBIN non-scalar control variables, binary personality
        /// </summary>
        public UInt16 LengthBinary3; 
        /// <summary>
        /// Start of Binary 1, binary personality.
        /// </summary>
        public UInt32 StartBinary4;
        /// <summary>
        /// length of Binary 1, binary personality
        /// </summary>
        public UInt16 LengthBinary4; 
        /// <summary>
        /// Start of Binary 2, binary personality
        /// </summary>
        public UInt32 StartBinary5;
        /// <summary>
        /// length of Binary 2, binary personality
        /// </summary>
        public UInt16 LengthBinary5;
        /// <summary>
        /// in Gold 5, these bytes are used for the LVDB0 version
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string reserve;
        /// <summary>
        /// Start of the factory code, normally not used.
        /// </summary>
        public UInt32 StartFactoryCodePartition;
        /// <summary>
        /// Start of the parameters, stored in flash.
        /// </summary>
        public UInt32 StartParametersPartition;
        /// <summary>
        /// Start of the developed user program, stored in flash.
        /// </summary>
        public UInt32 StartUserProgramPartition;

        /// <summary>
        /// Get a count of the 10 text and 5 binary personality parameters
        /// </summary>
        /// <returns>Count of the 10 text and 5 binary personality parameters</returns>
        public int GetPersonalityCount()
        {
            // The UInt16 lengths are promoted to int before adding, so the sum cannot wrap even if
            // every length were 65535. The result is a total length across all 15 sections, not a
            // count of sections.
            return LengthText1 + LengthText2 + LengthText3 + LengthText4 + LengthText5 + LengthText6 + LengthText7 +
                    LengthText8 + LengthText9 + LengthText10 + LengthBinary1 + LengthBinary2 + LengthBinary3 +
                    LengthBinary4 + LengthBinary5;
        }

        /// <summary>
        /// Get the 10 text and 5 binary personality parameters, together with their respective start offsets.
        /// </summary>
        /// <returns>A list of the 10 text and 5 binary personality parameters, together with their respective start offsets.</returns>
        public List<KeyValuePair<UInt32, UInt16>> PersonalityParamsAndLenghts()
        {
            // The order is fixed: ten text sections, then five binary ones. Callers that index
            // into this list depend on that order. The UInt16 starts widen without loss into the
            // UInt32 key.
            return new List<KeyValuePair<uint, ushort>>()
            {
                new KeyValuePair<UInt32,UInt16>(StartText1,LengthText1),
                new KeyValuePair<UInt32,UInt16>(StartText2,LengthText2),
                new KeyValuePair<UInt32,UInt16>(StartText3,LengthText3),
                new KeyValuePair<UInt32,UInt16>(StartText4,LengthText4),
                new KeyValuePair<UInt32,UInt16>(StartText5,LengthText5),
                new KeyValuePair<UInt32,UInt16>(StartText6,LengthText6),
                new KeyValuePair<UInt32,UInt16>(StartText7,LengthText7),
                new KeyValuePair<UInt32,UInt16>(StartText8,LengthText8),
                new KeyValuePair<UInt32,UInt16>(StartText9,LengthText9),
                new KeyValuePair<UInt32,UInt16>(StartText10,LengthText10),
                new KeyValuePair<UInt32,UInt16>(StartBinary1,LengthBinary1),
                new KeyValuePair<UInt32,UInt16>(StartBinary2,LengthBinary2),
                new KeyValuePair<UInt32,UInt16>(StartBinary3,LengthBinary3),
                new KeyValuePair<UInt32,UInt16>(StartBinary4,LengthBinary4),
                new KeyValuePair<UInt32,UInt16>(StartBinary5,LengthBinary5)
            };
        }
    }
}
