/*
 * Declares .NET entry points into the native K5 compiler library and adds a few managed helpers
 * around them. Cmp exposes the native functions for version query, build, clean, per-program
 * checks, UDFB builds, language conversion and variable export and import, taking project paths as
 * strings and output targets as window or file handles. CmpHelper holds a list of IEC 61131-3
 * Structured Text keywords and built-in names. It also holds a table of ST statement templates
 * that an editor can use for keyword checks and snippet insertion.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
    public class Cmp
    {

        #region como constants
        /// <summary>
        /// Language identifiers are distinct powers of two, so they can be combined with bitwise OR
        /// wherever a set of languages is expected. A single value is passed as the target language
        /// to the conversion functions.
        /// </summary>
        public const UInt32 K5DBLANGUAGE_SFC = 1;
        public const UInt32 K5DBLANGUAGE_ST = 2;
        public const UInt32 K5DBLANGUAGE_FBD = 4;
        public const UInt32 K5DBLANGUAGE_LD = 8;
        public const UInt32 K5DBLANGUAGE_IL = 0x10;
        public const UInt32 K5DBLANGUAGE_FFSFC = 0x20;

        /// <summary>
        /// Option bit for the u32Options argument of ConvertProgram.
        /// </summary>
        public const Int32 K5TR_KEEPSTASCOMMENT = 0x00000001;   //Do not remove the "ST as comments" 
        #endregion


        #region exported functions
        /// <summary>
        /// None of these declarations set CharSet, so string arguments are marshaled as ANSI char
        /// pointers. Bool returns are marshaled as a 4-byte Win32 BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CMP_GetVersion", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetVersion();
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpNeedBuild", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool NeedBuild(string szProjectPath, int iCodeType);
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpCleanProject", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CleanProject(string szProjectPath);
        /// <summary>
        /// A zero IntPtr may be passed for hwndOutputListbox when no list box is to receive output
        /// messages. Whether the native side accepts that is not shown here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpBuildDefault", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool BuildDefault(string szProjectPath, IntPtr hwndOutputListbox);
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpBuildSolution", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool BuildSolution(string szProjectList, IntPtr hwndOutputListbox);

        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpBuildDefaultFileReport", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool BuildDefaultFileReport(string szProjectPath, string szReportFile);

        /// <summary>
        /// The trailing file argument is a raw native handle passed through unchanged. iCodeType
        /// selects the kind of code to generate, with the same meaning as in NeedBuild and
        /// BuildProject.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpCheckProgram", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CheckProgram(string szProjectPath, string szProgramName, int iCodeType, IntPtr hwndOutputListbox, IntPtr file);
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpBuildOneUDFB", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool BuildOneUDFB(string szProjectPath, string szUDFBName, int iCodeType, IntPtr hwndOutputListbox, IntPtr file);

        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpCheckDefFile", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CheckDefFile(string szPath);

        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CMP_SetDemoMode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetDemoMode(bool bDemo);


        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpExternBuild", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool ExternBuild(string szProjectPath, IntPtr hwndOutputListbox);


        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpBuildProject", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool BuildProject(string szProjectPath, int iCodeType, string szTargetName, string szCodeSuffix,
                            bool bIntelEndian, IntPtr hwndOutputListbox, IntPtr file, bool bTraceFile);

        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpBuildAllUDFBs", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool BuildAllUDFBs(string szProjectPath, int iCodeType, IntPtr hwndOutputListbox, IntPtr file);

        /// <summary>
        /// nbID tells the native side how many elements arrID holds. Pass arrID.Length, or less, so
        /// it never reads past the managed array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpGetFbdOrderEx", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern uint GetFbdOrder(string szProjectPath, string szProgram, string szFile, uint[] arrID, uint nbID);
        #endregion


        #region Conversion
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpConvertProgram", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool ConvertProgram(string szProjectPath, string szProgram, UInt32 u32Language, UInt32 u32Options);
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpCanConvertProgram", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool CanConvertProgram(string szProjectPath, string szProgram, UInt32 u32Language);
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpConversionNeedBuild", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool ConversionNeedBuild(string szProjectPath, string szProgram, UInt32 u32Language);
        #endregion

        #region variables replacement
        /// <summary>
        /// Syntax selectors are plain values 0, 1 and 2 and are mutually exclusive, unlike the flag
        /// bits below, which can be OR-ed together.
        /// </summary>
        public const Int32 K5CMP_VTEXT_IEC = 0;  // IEC P11 syntax		
        public const Int32 K5CMP_VTEXT_XML = 1;  // XML syntax
        public const Int32 K5CMP_VTEXT_CSV = 2;  // Cvs syntax		

        /// <summary>
        /// Flags for u32Flags. For example, SORT | NOLOCK = 3 asks for sorted groups with NOLOCK
        /// comments.
        /// </summary>
        public const Int32 K5CMP_VTEXT_SORT = 1; // sort variables in each group
        public const Int32 K5CMP_VTEXT_NOLOCK = 2; // add NOLOCK atrtibute as comment

        /// <summary>
        /// Returns a pointer to native ANSI text instead of a string, so the managed wrapper
        /// ExportVariables can copy it out.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpExportVariables", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern IntPtr _ExportVariables(string szProjectPath, string szGroupName, UInt32 u32Syntax, UInt32 u32Flags);

        [System.Runtime.InteropServices.DllImport("K5Cmp.dll", EntryPoint = "K5CmpImportVariables", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern bool ImportVariables(string szProjectPath, string szGroupName, string szText, string szErrFile, UInt32 u32Syntax, UInt32 u32Flags);
        /// <summary>
        /// Wraps the native export and copies its result into a managed string. The text format
        /// follows u32Syntax, which is one of the K5CMP_VTEXT_IEC, XML or CSV values.
        /// </summary>
        public static string ExportVariables(string szProjectPath, string szGroupName, UInt32 u32Syntax, UInt32 u32Flags)
        {
            IntPtr p = _ExportVariables(szProjectPath, szGroupName, u32Syntax, u32Flags);
            // PtrToStringAnsi reads up to the first null byte. If the native call returns
            // IntPtr.Zero, the result is null, not an empty string.
            return Marshal.PtrToStringAnsi(p);
        }
        #endregion


    }
    /// <summary>
    /// Static editor helpers that make no native calls, so they work without the compiler library
    /// loaded.
    /// </summary>
    public static class CmpHelper
    {
        #region Static helper method
        /// <summary>
        /// Combines IEC elementary type names, ST and SFC keywords, SFC control names, ANY_TO_
        /// conversions and IL operators. IsReservedWord searches this list.
        /// </summary>
        public static readonly List<string> ReservedWords = new List<string>
        {
            "BOOL",
            "SINT",
            "INT",
            "DINT",
            "LINT",
            "LREAL",
            "TIME",
            "STRING",
            "USINT",
            "UINT",
            "UDINT",
            "ULINT",
            "BYTE",
            "WORD",
            "DWORD",
            "LWORD",
"ACTION",
"AND",
"ARRAY",
"BY",
"CASE",
"CONFIGURATION",
"CONSTANT",
"DO",
"ELSE",
"ELSIF",
"END_ACTION",
"END_CASE",
"END_CONFIGURATION",
"END_FOR",
"END_FUNCTION",
"END_FUNCTION_BLOCK",
"END_IF",
"END_PROGRAM",
"END_REPEAT",
"END_RESOURCE",
"END_STEP",
"END_STRUCT",
"END_TRANSITION",
"END_TYPE",
"END_VAR",
"END_WHILE",
"EXIT",
"F_EDGE",
"FALSE",
"FOR",
"FROM",
"FUNCTION",
"FUNCTION_BLOCK",
"IF",
"INITIAL_STEP",
"MOD",
"NOT",
"OF",
"ON",
"OR",
"QOR",
"PROGRAM",
"R_EDGE",
"READ_ONLY",
"READ_WRITE",
"REPEAT",
"RESOURCE",
"RETAIN",
"RETURN",
"STEP",
"STRUCT",
"TASK",
"THEN",
"TO",
"TRANSITION",
"TRUE",
"TYPE",
"UNTIL",
"VAR",
"VAR_ACCESS",
"VAR_EXTERNAL",
"VAR_GLOBAL",
"VAR_IN_OUT",
"VAR_INPUT",
"VAR_OUTPUT",
"WHILE",
"WITH",
"XOR",

"TSTART",
"TSTOP",
"GSTATUS",
"GSTART",
"GKILL",
"GFREEZE",
"GRST",
"REAL",

"ANY_TO_BOOL",
"ANY_TO_DINT",
"ANY_TO_REAL",
"ANY_TO_TIME",
"ANY_TO_STRING",
"ANY_TO_LREAL",
"ANY_TO_SINT",
"ANY_TO_INT",
"ANY_TO_LINT",
"ANY_TO_USINT",
"ANY_TO_UINT",
"ANY_TO_UDINT",
"ANY_TO_ULINT",
"ANY_TO_BYTE",
"ANY_TO_WORD",
"ANY_TO_DWORD",
"ANY_TO_LWORD",
"REDGE",
"FEDGE",
"WAIT",
"DO_WAIT",
"WAIT_TIME",
"END_DO",
"GOTO",
"CONCAT",
"BEGIN_IL",
"END_IL",
"CAL",
"CALC",
"CALCN",
"CALNC",
"JMP",
"JMPC",
"JMPCN",
"JMPNC",
"LD",
"LDN",
"ST",
"STN",
        };

        /// <summary>
        /// Useful for rejecting identifiers that would clash with language words. Matching ignores
        /// case, so "real", "Real" and "REAL" are all reserved.
        /// </summary>
        public static bool IsReservedWord(string word)
        {
            // Linear scan over the list, using a culture-invariant, case-insensitive comparison. A
            // null word compares unequal to every entry, so it returns false.
            return ReservedWords.Any(stWord => 0 == String.Compare(word, stWord, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Each key is an uppercase ST keyword. In the tuple, Item1 repeats the keyword, Item2 is
        /// the token that follows the first operand (for example ":=" for FOR and "DO" for WHILE),
        /// and Item3 is a full snippet with placeholder comments and newline-separated bodies.
        /// </summary>
        public static readonly Dictionary<string, Tuple<string, string, string>> StTemplates = new Dictionary<string, Tuple<string, string, string>>
        {
            {"FOR", new Tuple<string, string, string>("FOR",":=","FOR (* DINT var *) := (* minimum : DINT *) TO (* maximum : DINT *) BY 1 DO\n\nEND_FOR;\n")},
            {"WHILE", new Tuple<string, string, string>("WHILE","DO","WHILE (* condition : BOOL *) DO\n\nEND_WHILE;\n")},
            {"REPEAT", new Tuple<string, string, string>("REPEAT","UNTIL","REPEAT\n\nUNTIL (* condition : BOOL *) END_REPEAT;\n")},
            {"IF", new Tuple<string, string, string>("IF","THEN","IF (* condition : BOOL *) THEN\n\nELSE\n\nEND_IF;\n")},
            {"CASE", new Tuple<string, string, string>("CASE", "OF","CASE (* selector : integer or STRING *) OF\n     (* value(s) : statements ; ... *)\n\nELSE\n\nEND_CASE;\n")},
        };

        /// <summary>
        /// Returns the full snippet for a keyword, or an empty string when the word is null, empty
        /// or not a template key.
        /// </summary>
        static public string GetStTemplate(string word)
        {
            if (string.IsNullOrEmpty(word))
                return string.Empty;

            // Trimming and then uppercasing lets input such as " while " match the "WHILE" key,
            // which returns the WHILE ... DO ... END_WHILE; snippet.
            word = word.Trim();
            word = word.ToUpper();
            if (!StTemplates.ContainsKey(word))
                return string.Empty;

            return StTemplates[word].Item3;

        }
        /// <summary>
        /// Uses the same normalization as GetStTemplate but returns the second token. For example,
        /// "for" gives ":=", "case" gives "OF", and an unknown word gives an empty string.
        /// </summary>
        static public string GetStTemplateSecondPart(string word)
        {
            if (string.IsNullOrEmpty(word))
                return string.Empty;

            word = word.Trim();
            word = word.ToUpper();
            if (!StTemplates.ContainsKey(word))
                return string.Empty;

            return StTemplates[word].Item2;

        }

        #endregion
    }
}
