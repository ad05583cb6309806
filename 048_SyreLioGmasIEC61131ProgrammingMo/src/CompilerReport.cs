/*
 * Loads resource-usage counts from a text report file in a project folder. Initialize builds the
 * file path from ProjectFolder, zeroes every counter and then reads the report line by line. When
 * a line contains one of the tag strings (matched case-insensitively), the number at the start of
 * that line is added to that tag's counter. Outside code can only read the counters; they change
 * only through Initialize or a subclass.
 */
using System.Collections.ObjectModel;
using System;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class CompilerReport
    {
        #region Tags
        public const string TagD8 = "<D08U>";
        public const string TagD16 = "<D16U>";
        public const string TagD32 = "<D32U>";
        public const string TagD64 = "<D64U>";
        public const string TagTMR = "<TMRU>";
        public const string TagACTMR = "<ATMU>";
        public const string TagSTR = "<STRU>";
        public const string TagSTRBUF = "<SBFU>";
        public const string TagFBI = "<FBIU>";
        public const string TagPUB = "<PUBU>";
        public const string TagCT = "<CTSU>";
        public const string TagPOU = "<POU>";
        #endregion

        public CompilerReport()
        {
        }

        /// <summary>
        /// Reads the report at once, but the bool from Initialize is dropped, so a missing or empty
        /// report just leaves every counter at zero.
        /// </summary>
        public CompilerReport(string folder)
        {
            Initialize(folder);
        }

        /// <summary>
        /// The folder must be set first because FilePath is built from ProjectFolder on each
        /// access.
        /// </summary>
        public bool Initialize(string folder)
        {
            ProjectFolder = folder;
            return Initialize();
        }

        public bool Initialize()
        {
            // Zeroing first means a failed read returns false with all counts at 0, not with
            // values left from an earlier read.
            SetToZero();
            ObservableCollection<string> readTextFile = FileHelper.ReadTextFile(FilePath);
            // Only a null or zero-line result counts as failure; a file holding nothing but blank
            // lines returns true with every counter at zero.
            if (readTextFile == null || readTextFile.Count == 0)
                return false;

            foreach (string line in readTextFile)
            {
                if(string.IsNullOrWhiteSpace(line))
                    continue;
                
                // Each line counts toward at most one tag, the first in this chain that it
                // contains, and a tag found on several lines is summed: lines "3 <D16U>" and "5
                // <d16u>" give UsedD16 = 8.
                if (line.IndexOf(TagD8, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedD8 += GetFirstNum(line);

                else if (line.IndexOf(TagD16, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedD16 += GetFirstNum(line);

                else if (line.IndexOf(TagD32, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedD32 += GetFirstNum(line);

                else if (line.IndexOf(TagD64, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedD64 += GetFirstNum(line);

                else if (line.IndexOf(TagTMR, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedTMR += GetFirstNum(line);

                else if (line.IndexOf(TagACTMR, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedACTMR += GetFirstNum(line);

                else if (line.IndexOf(TagSTR, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedSTR += GetFirstNum(line);

                else if (line.IndexOf(TagSTRBUF, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedSTRBUF += GetFirstNum(line);

                else if (line.IndexOf(TagFBI, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedFBI += GetFirstNum(line);

                else if (line.IndexOf(TagPUB, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedPUB += GetFirstNum(line);

                else if (line.IndexOf(TagCT, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedCT += GetFirstNum(line);

                else if (line.IndexOf(TagPOU, StringComparison.InvariantCultureIgnoreCase) != -1)
                    UsedPOU += GetFirstNum(line);
            }
            return true;
        }

        /// <summary>
        /// Returns the unsigned number before the first space, or 0 when that text is not a plain
        /// number: "12 &lt;TMRU&gt;" gives 12, but " 12 &lt;TMRU&gt;" gives 0 because the leading
        /// space leaves the first word empty.
        /// </summary>
        private uint GetFirstNum(string line)
        {
            try
            {
                // Splitting always yields at least one element, even for a line without spaces, so
                // words[0] exists.
                string[] words = line.Split(new[] { ' ' });
                uint number;
                return (uint)(uint.TryParse(words[0], out number) ? (int)number : 0);
            }
            catch 
            {
                return 0;
            }
        }

        protected void SetToZero()
        {
            UsedD8 = 0;
            UsedD16 = 0;
            UsedD32 = 0;
            UsedD64 = 0;
            UsedTMR = 0;
            UsedACTMR = 0;
            UsedSTR = 0;
            UsedSTRBUF = 0;
            UsedFBI = 0;
            UsedPUB = 0;
            UsedCT = 0;
            UsedPOU = 0;
        }

        public string ProjectFolder { get; set; }
        /// <summary>
        /// Computed on each access, so changing ProjectFolder points later Initialize and Exists
        /// calls at the new file without re-reading the counts.
        /// </summary>
        public string FilePath
        {
            get { return FileHelper.CombinePath(ProjectFolder, "__report.txt"); }
        }

        /// <summary>
        /// Checks only that the file is on disk; it neither reads it nor changes the counters.
        /// </summary>
        public bool Exists
        {
            get { return System.IO.File.Exists(FilePath); }
        }

        public uint UsedD8 { get; protected set; }
        public uint UsedD16 { get; protected set; }
        public uint UsedD32 { get; protected set; }
        public uint UsedD64 { get; protected set; }
        public uint UsedTMR { get; protected set; }
        public uint UsedACTMR { get; protected set; }
        public uint UsedSTR { get; protected set; }
        public uint UsedSTRBUF { get; protected set; }
        public uint UsedFBI { get; protected set; }
        public uint UsedFBIBUF { get { return 0; } }
        public uint UsedPUB { get; protected set; }
        public uint UsedCT { get; protected set; }
        public uint UsedPOU { get; protected set; }
    }
}
