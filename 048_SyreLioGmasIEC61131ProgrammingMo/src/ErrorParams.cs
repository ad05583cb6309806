/*
 * Parses an error text held in ErrorData using the same delimiter scheme as the debugging data.
 * The program name is the text before the first ':', a transition id lies between ": GT" and '(',
 * a step id between ": GS" and '-', and a qualifier between the first '-' and the next '('.
 * Missing pieces give an empty string or 0, and the Is... predicates treat an id of 0 or less as
 * absent. ErrorHelper holds message code identifiers and routes messages to
 * ErrorDispatchingService.Instance under the Programming category.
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
using SyreLio.ErrorProcessing;
using System.Globalization;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class ErrorParams
    {
        /// <summary>
        /// With the default empty text every getter returns empty or 0, so both Is... checks report
        /// false.
        /// </summary>
        public ErrorParams(string errData = "")
        {
            this.ErrorData = errData;
        }

        public string ErrorData { get; set; }

        public string GetErrorOwnerProgramName()
        {
            if (string.IsNullOrEmpty(this.ErrorData))
            {
                return string.Empty;
            }

            int idx = this.ErrorData.IndexOf(':');
            // Same rule as for debugging data: a colon at index 0, or no colon at all, gives no
            // owner name.
            if (1 > idx)
            {
                return string.Empty;
            }

            string progName = this.ErrorData.Substring(0, idx);
            progName = progName.Trim();
            return progName;
        }

        public bool IsErrorInLevelTwoTransition()
        {
            // Only a positive id counts. A missing marker, an unparsable number, or a parsed zero
            // or negative value all read as not being in a transition.
            return (this.GetLevelTwoTransitionID() > 0);
        }

        public bool IsErrorInLevelTwoStep()
        {
            return (this.GetLevelTwoStepID() > 0);
        }

        public int GetLevelTwoTransitionID()
        {
            if (string.IsNullOrEmpty(this.ErrorData))
            {
                return 0;
            }

            // Transition ids end at '(' rather than at '-'. Example: "Main: GT7(x)" gives idx 4,
            // start 8, '(' at 9, len 1 and id 7.
            int idx = this.ErrorData.IndexOf(": GT", StringComparison.Ordinal);
            if (1 > idx)
            {
                return 0;
            }

            idx += 4;
            int idx2 = this.ErrorData.IndexOf('(', idx);
            // idx is at least 5 here, so this check only catches a missing '('.
            if (1 > idx2)
            {
                return 0;
            }

            int len = idx2 - idx;
            if (1 > len)
            {
                return 0;
            }

            string idStr = this.ErrorData.Substring(idx, len);
            idStr = idStr.Trim();
            int id;
            if (!int.TryParse(idStr, NumberStyles.Any, CultureInfo.InvariantCulture, out id))
            {
                return 0;
            }

            return id;
        }

        public int GetLevelTwoTransitionQualifierID()
        {
            // Returns the same constant for every transition, whatever ErrorData holds.
            return 30;
        }

        public int GetLevelTwoStepID()
        {
            if (string.IsNullOrEmpty(this.ErrorData))
            {
                return 0;
            }

            // Step ids run from after ": GS" to the next '-', so "Main: GS12-N(x)" yields 12.
            int idx = this.ErrorData.IndexOf(": GS", StringComparison.Ordinal);
            if (1 > idx)
            {
                return 0;
            }

            idx += 4;
            int idx2 = this.ErrorData.IndexOf('-', idx);
            if (1 > idx2)
            {
                return 0;
            }

            int len = idx2 - idx;
            if (1 > len)
            {
                return 0;
            }

            string idStr = this.ErrorData.Substring(idx, len);
            idStr = idStr.Trim();
            int id;
            // Parsed with the invariant culture and NumberStyles.Any; anything unparsable reads as
            // 0, which IsErrorInLevelTwoStep treats as no step.
            if (!int.TryParse(idStr, NumberStyles.Any, CultureInfo.InvariantCulture, out id))
            {
                return 0;
            }

            return id;
        }

        public string GetLevelTwoStepQualifier()
        {
            if (string.IsNullOrEmpty(this.ErrorData))
            {
                return string.Empty;
            }

            // The first '-' anywhere in the text is used. "Main: GS12-N(x)" gives the trimmed "N"
            // between that '-' and the following '('.
            int idx = this.ErrorData.IndexOf('-');
            if (1 > idx)
            {
                return string.Empty;
            }

            idx++;
            int idx2 = this.ErrorData.IndexOf('(', idx);
            if (1 > idx2)
            {
                return string.Empty;
            }

            int len = idx2 - idx;
            if (1 > len)
            {
                return string.Empty;
            }

            string result = this.ErrorData.Substring(idx, len);
            return result.Trim();
        }

        public int GetLevelTwoStepQualifierID()
        {
            // Ordinal, case-insensitive match against the SfcLevelTwoDefines strings. An empty or
            // unlisted qualifier, Condition included, falls through to the Action code.
            string qualifier = this.GetLevelTwoStepQualifier();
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

            return 30;  // default.
        }
    }

    /// <summary>
    /// Message code identifiers passed to ErrorDispatchingService as codeID. They are mutable
    /// public static fields, so a message uses whatever value the field holds when it is raised.
    /// </summary>
    public static class ErrorHelper
    {
        public static string IdSavingProjectFiles = "SavingProjectFiles";
        public static string IdInvalidProgramName = "InvalidProgramName";
        public static string IdInvalidGraphicName = "InvalidGraphicName";
        public static string IdProgramAlreadyExist = "ProgramAlreadyExist";
        public static string IdGraphicAlreadyExist = "GraphicAlreadyExist";
        public static string IdK5DatabaseFailure = "K5DatabaseFailure";
        public static string IdK5MWCommError = "K5MWCommError";
        public static string IdSameFolderName = "SameFolderName";

        public static string IdSFCGridProgram = "SFCGridProgram";
        public static string IdVariableNameAlreadyInUse = "VariableNameAlreadyInUse";
        public static string IdCannotCreateVariable = "CannotCreateVariable";
        public static string IdCannotLoadVariable = "CannotLoadVariable";
        public static string IdInvalidVariableName = "InvalidVariableName";
        public static string IdCannotFindGroup = "CannotFindGroup";
        public static string IdCannotFindType = "CannotFindType";

        public static void ShowErrorMessage(string codeID, params string[] detailes)
        {
            // If the dispatching service has no instance, the message is dropped with no exception
            // and no fallback.
            ErrorDispatchingService svc = ErrorDispatchingService.Instance;
            if (null != svc)
            {
                svc.ShowErrorMessage(MessageCategoryEnum.Programming, true, codeID, detailes);
            }
        }

        public static void ShowWarningMessage(string codeID, params string[] detailes)
        {
            ErrorDispatchingService svc = ErrorDispatchingService.Instance;
            if (null != svc)
            {
                // Identical to ShowErrorMessage except that the flag passed is false.
                svc.ShowErrorMessage(MessageCategoryEnum.Programming, false, codeID, detailes);
            }
        }

        public static void ShowDatabaseErrorMessage(uint dbError, string detailes)
        {
            // DBError.TranslateError turns the numeric code into text, and non-empty details are
            // appended after a space. For example, details "Var1" give "<translated text> Var1",
            // and the whole string goes out as the single detail of the K5DatabaseFailure code.
            string message = DBError.TranslateError(dbError);
            if (!string.IsNullOrEmpty(detailes))
            {
                message += string.Format(" {0}", detailes);
            }

            ErrorHelper.ShowErrorMessage(ErrorHelper.IdK5DatabaseFailure, message);
        }
    }
}
