/*
 * Parses a debugging text payload that travels with a DebuggingEvent. Each getter searches
 * DebuggingData again for its own delimiters: ':' for the program and location, '[' and ']' for an
 * instance path split on '/', ": GS" and '-' for a numeric step id, and '-' and '(' for a
 * qualifier. A getter returns an empty string or 0 when a delimiter is missing. Nothing parsed is
 * cached, so changing DebuggingData changes every later result. GetLevelTwoStepQualifierID turns
 * the parsed qualifier into an integer code by comparing it with the SfcLevelTwoDefines strings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SyreLio;
using SyreLio.GmasIEC61131Programming.Helper;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;
using System.Globalization;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class DebuggingParams
    {
        /// <summary>
        /// dbgData defaults to an empty string, in which case every getter returns an empty string
        /// or 0 and IsTracepoint is false.
        /// </summary>
        public DebuggingParams(DebuggingEvent dbgEvent, string dbgData = "")
        {
            this.DebuggingEvent = dbgEvent;
            this.DebuggingData = dbgData;
        }

        public DebuggingEvent DebuggingEvent { get; set; }
        public string DebuggingData { get; set; }

        public bool IsTracepoint
        {
            get
            {
                // Ordinal, case-sensitive search, so the marker must appear exactly as written,
                // anywhere in the text.
                return !string.IsNullOrEmpty(this.DebuggingData) && this.DebuggingData.IndexOf("<Trace Point>", StringComparison.Ordinal) != -1;
            }
        }

        public string GetSteppingProgramName()
        {
            if (string.IsNullOrEmpty(this.DebuggingData))
            {
                return string.Empty;
            }

            int idx = this.DebuggingData.IndexOf(':');
            // Index 0 is rejected as well as -1, so a leading colon gives no program name.
            // Example: "Main: GS12-P1(x)" gives idx 4 and returns "Main".
            if (1 > idx)
            {
                return string.Empty;
            }

            string progName = this.DebuggingData.Substring(0, idx);
            progName = progName.Trim();
            return progName;
        }

        public string GetSteppingLocation()
        {
            if (string.IsNullOrEmpty(this.DebuggingData))
            {
                return string.Empty;
            }

            int idx = this.DebuggingData.IndexOf(':');
            // A colon in the last position is rejected because nothing follows it. Otherwise the
            // trimmed rest after the first colon is returned, e.g. "GS12-P1(x)" for "Main:
            // GS12-P1(x)".
            if ((idx < 1) || (idx == (this.DebuggingData.Length - 1)))
            {
                return string.Empty;
            }

            string progLocation = this.DebuggingData.Substring(idx + 1);
            progLocation = progLocation.Trim();
            return progLocation;
        }

        public bool CanGetSteppingInstance
        {
            get
            {
                return !string.IsNullOrEmpty(this.GetSteppingInstance());
            }
        }

        public string GetSteppingInstance()
        {
            if (string.IsNullOrEmpty(this.DebuggingData))
            {
                return string.Empty;
            }

            // Takes the text between the first '[' and the last ']', so nested brackets stay
            // inside the result. A ']' before the '[' makes len negative and yields empty.
            // Example: "[Main/FB1/T2]" gives "Main/FB1/T2".
            int idx0 = this.DebuggingData.IndexOf('[');
            int idx1 = this.DebuggingData.LastIndexOf(']');
            int len = (idx1 - idx0) - 1;
            if ((0 > idx0) || (0 > idx1) || (1 > len))
            {
                return string.Empty;
            }

            string instanceName = this.DebuggingData.Substring((idx0 + 1), len);
            return instanceName;
        }

        public string GetSteppingInstanceName()
        {
            string instance = this.GetSteppingInstance();
            if (string.IsNullOrEmpty(instance))
            {
                return string.Empty;
            }

            // Returns the segment after the final '/': "Main/FB1/T2" gives "T2", and a path with
            // no '/' is returned whole.
            int idx = instance.LastIndexOf('/');
            if (0 <= idx)
            {
                return instance.Substring(idx + 1);
            }
            else
            {
                return instance;
            }
        }

        public string GetSteppingInstanceParent()
        {
            string instance = this.GetSteppingInstance();
            if (string.IsNullOrEmpty(instance))
            {
                return string.Empty;
            }

            // Returns everything before the final '/': "Main/FB1/T2" gives "Main/FB1". A
            // single-segment path has no parent, so the result is empty.
            int idx = instance.LastIndexOf('/');
            if (0 <= idx)
            {
                return instance.Substring(0, idx);
            }
            else
            {
                return string.Empty;
            }
        }

        public int GetLevelTwoStepID()
        {
            if (string.IsNullOrEmpty(this.DebuggingData))
            {
                return 0;
            }

            // The marker must follow at least one character. The id starts after the marker's four
            // characters and runs to the next '-': in "Main: GS12-P1(x)" idx becomes 8, the '-' is
            // at 10, len is 2 and "12" parses to 12.
            int idx = this.DebuggingData.IndexOf(": GS", StringComparison.Ordinal);
            if (1 > idx)
            {
                return 0;
            }

            idx += 4;
            int idx2 = this.DebuggingData.IndexOf('-', idx);
            if (1 > idx2)
            {
                return 0;
            }

            int len = idx2 - idx;
            // A '-' directly after "GS" leaves nothing to parse, so 0 is returned.
            if (1 > len)
            {
                return 0;
            }

            string idStr = this.DebuggingData.Substring(idx, len);
            idStr = idStr.Trim();
            int id;
            // NumberStyles.Any with the invariant culture also accepts a sign, surrounding
            // whitespace and group separators; unparsable text falls back to 0.
            if (!int.TryParse(idStr, NumberStyles.Any, CultureInfo.InvariantCulture, out id))
            {
                return 0;
            }

            return id;
        }

        public string GetLevelTwoStepQualifier()
        {
            if (string.IsNullOrEmpty(this.DebuggingData))
            {
                return string.Empty;
            }

            // Searches for the first '-' in the whole text, not just after ": GS", so a hyphen
            // earlier in the text, for instance in the program name, is the one used. In "Main:
            // GS12-P1(x)" the text between the '-' at 10 and the '(' at 13 is "P1".
            int idx = this.DebuggingData.IndexOf('-');
            if (1 > idx)
            {
                return string.Empty;
            }

            idx++;
            int idx2 = this.DebuggingData.IndexOf('(', idx);
            if (1 > idx2)
            {
                return string.Empty;
            }

            int len = idx2 - idx;
            if (1 > len)
            {
                return string.Empty;
            }

            string result = this.DebuggingData.Substring(idx, len);
            return result.Trim();
        }

        public int GetLevelTwoStepQualifierID()
        {
            string qualifier = this.GetLevelTwoStepQualifier();
            // Comparisons are ordinal and case-insensitive, so "p1" matches too.
            if (0 == string.Compare(qualifier, SfcLevelTwoDefines.QualifierP1, StringComparison.OrdinalIgnoreCase))
            {
                return 32;
            }

            if (0 == string.Compare(qualifier, SfcLevelTwoDefines.QualifierN, StringComparison.OrdinalIgnoreCase))
            {
                return 33;
            }

            if (0 == string.Compare(qualifier, SfcLevelTwoDefines.QualifierP0, StringComparison.OrdinalIgnoreCase))
            {
                return 34;
            }

            if (0 == string.Compare(qualifier, SfcLevelTwoDefines.QualifierAction, StringComparison.OrdinalIgnoreCase))
            {
                return 30;
            }

            if (0 == string.Compare(qualifier, SfcLevelTwoDefines.QualifierNotes, StringComparison.OrdinalIgnoreCase))
            {
                return 31;
            }

            // An empty or unmatched qualifier gets the same code as Action. This includes the
            // Condition define, which is not tested here.
            return 30;  // default.
        }
    }

    public static class SfcLevelTwoDefines
    {
        /// <summary>
        /// Public, non-readonly static fields, so the qualifier mappings compare against whatever
        /// values these hold at call time.
        /// </summary>
        public static string QualifierCondition = "Condition";
        public static string QualifierNotes = "Notes";
        public static string QualifierAction = "Action";
        public static string QualifierP1 = "P1";
        public static string QualifierN = "N";
        public static string QualifierP0 = "P0";
    }
}
