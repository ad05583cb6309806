using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// Static helpers over ISfcLevelTwoEditorParamsOwner. Every getter treats a null owner or null
    /// params as "not a step, not a transition, qualifier 0", so callers never need their own null
    /// checks.
    /// </summary>
    public static class SfcLevelTwoHelper
    {
        #region step/transition checks

        /// <summary>
        /// Determines whether the specified e is transition.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>
        /// 	<c>true</c> if the specified e is transition; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsTransition(this ISfcLevelTwoEditorParamsOwner e)
        {
            // A transition with reference 0 or below counts as not a transition, because
            // GetTransition uses 0 for "none" as well.
            return GetTransition(e) > 0;
        }

        /// <summary>
        /// Determines whether the specified e is step.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>
        /// 	<c>true</c> if the specified e is step; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsStep(this ISfcLevelTwoEditorParamsOwner e)
        {
            // As with transitions, a step whose reference is 0 or negative reads as not a step.
            return GetStep(e) > 0;
        }

        /// <summary>
        /// Determines whether the specified e is SFC level two.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>
        /// 	<c>true</c> if the specified e is SFC level two; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSfcLevelTwo(this ISfcLevelTwoEditorParamsOwner e)
        {
            // False when the owner has no params, or when its reference is not positive.
            return IsStep(e) || IsTransition(e);
        }

        #endregion step/transition checks

        #region id/qualifier getters and setters

        /// <summary>
        /// Gets the transition.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>Transition id or 0.</returns>
        public static int GetTransition(this ISfcLevelTwoEditorParamsOwner e)
        {
            // Params whose IsStep is true yield 0 here, so a step reference is never reported as a
            // transition.
            if (e == null || e.LevelTwoEditorParams == null || !e.LevelTwoEditorParams.IsTransition)
            {
                return 0;
            }

            return e.LevelTwoEditorParams.Reference;
        }

        /// <summary>
        /// Gets the step.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>Step id or 0.</returns>
        public static int GetStep(this ISfcLevelTwoEditorParamsOwner e)
        {
            if (e == null || e.LevelTwoEditorParams == null || !e.LevelTwoEditorParams.IsStep)
            {
                return 0;
            }

            return e.LevelTwoEditorParams.Reference;
        }

        /// <summary>
        /// Gets the qualifier.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>Qualifier id or 0.</returns>
        public static int GetQualifier(this ISfcLevelTwoEditorParamsOwner e)
        {
            // The qualifier is returned whether the params mark a step or a transition.
            if (e == null || e.LevelTwoEditorParams == null)
            {
                return 0;
            }

            return e.LevelTwoEditorParams.Qualifier;
        }

        /// <summary>
        /// Sets the transition.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="id">The id.</param>
        /// <param name="qualifier">The qualifier.</param>
        public static void SetTransition(this ISfcLevelTwoEditorParamsOwner e, int id, int qualifier)
        {
            if (e != null)
            {
                // Replaces the whole params object, so any IsActive flag set on the previous
                // params is dropped.
                e.LevelTwoEditorParams = new SfcLevelTwoTransitionEditorParams(id, qualifier);
            }
        }

        /// <summary>
        /// Sets the step.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="id">The id.</param>
        /// <param name="qualifier">The qualifier.</param>
        public static void SetStep(this ISfcLevelTwoEditorParamsOwner e, int id, int qualifier)
        {
            if (e != null)
            {
                // Replaces the whole params object, so IsActive is reset to false.
                e.LevelTwoEditorParams = new SfcLevelTwoStepEditorParams(id, qualifier);
            }
        }

        /// <summary>
        /// Additional SetTransition method to receive editor panel instead of editor itself.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="id"></param>
        /// <param name="qualifier"></param>
        public static void SetTransitionEx(this ISfcLevelTwoEditorParamsOwner e, int id, int qualifier)
        {
            // actual setter is called twice as sometimes e isn't an editor but panel
            SetTransition(e, id, qualifier);

            // Only these five editor types forward to their EditorPanel. Any other owner is
            // updated once, through the call above.
            if (e is FbdEditor)
            {
                SetTransition((e as FbdEditor).EditorPanel, id, qualifier);
            }

            else if (e is LdEditor)
            {
                SetTransition((e as LdEditor).EditorPanel, id, qualifier);
            }

            else if (e is StEditor)
            {
                SetTransition((e as StEditor).EditorPanel, id, qualifier);
            }

            else if (e is IlEditor)
            {
                SetTransition((e as IlEditor).EditorPanel, id, qualifier);
            }

            else if (e is NotesEditor)
            {
                SetTransition((e as NotesEditor).EditorPanel, id, qualifier);
            }
        }

        /// <summary>
        /// Additional SetTransition method for user controls and specialized SfcLevelTwoQualifiers.
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="id"></param>
        /// <param name="qualifier"></param>
        public static void SetTransitionEx(UserControl uc, int id, SfcLevelTwoQualifiers qualifier)
        {
            // A control that does not implement the owner interface is silently ignored.
            var e = (uc as ISfcLevelTwoEditorParamsOwner);
            if (e != null)
            {
                SetTransitionEx(e, id, (int)qualifier);
            }
        }

        /// <summary>
        /// Additional SetStep method to receive editor panel instead of editor itself.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="id"></param>
        /// <param name="qualifier"></param>
        public static void SetStepEx(this ISfcLevelTwoEditorParamsOwner e, int id, int qualifier)
        {
            // actual setter is called twice as sometimes e isn't an editor but panel
            SetStep(e, id, qualifier);

            // Keeps the editor and its EditorPanel carrying equal params, so whichever one is
            // asked later gives the same answer.
            if (e is FbdEditor)
            {
                SetStep((e as FbdEditor).EditorPanel, id, qualifier);
            }

            else if (e is LdEditor)
            {
                SetStep((e as LdEditor).EditorPanel, id, qualifier);
            }

            else if (e is StEditor)
            {
                SetStep((e as StEditor).EditorPanel, id, qualifier);
            }

            else if (e is IlEditor)
            {
                SetStep((e as IlEditor).EditorPanel, id, qualifier);
            }

            else if (e is NotesEditor)
            {
                SetStep((e as NotesEditor).EditorPanel, id, qualifier);
            }
        }

        /// <summary>
        /// Additional SetStep method for user controls and specialized SfcLevelTwoQualifiers.
        /// </summary>
        /// <param name="uc"></param>
        /// <param name="id"></param>
        /// <param name="qualifier"></param>
        public static void SetStepEx(UserControl uc, int id, SfcLevelTwoQualifiers qualifier)
        {
            // A control that does not implement the owner interface is silently ignored.
            var e = (uc as ISfcLevelTwoEditorParamsOwner);
            if (e != null)
            {
                SetStepEx(e, id, (int)qualifier);
            }
        }

        #endregion id/qualifier getters and setters

        #region qualifiers specials

        /// <summary>
        /// Gets the name of the qualifier.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns></returns>
        public static string GetQualifierName(this ISfcLevelTwoEditorParamsOwner e)
        {
            // A null owner gives qualifier 0. Unless 0 maps to a named enum member, such an owner
            // falls to the default branch and gets an empty name.
            var q = (SfcLevelTwoQualifiers) GetQualifier(e);
            switch (q)
            {
                case (SfcLevelTwoQualifiers.Default):
                    // The Default qualifier is named by role: an action for a step, and a
                    // condition for anything else, transitions included.
                    return IsStep(e)
                               ? SfcLevelTwoDefines.QualifierAction
                               : SfcLevelTwoDefines.QualifierCondition;
                case (SfcLevelTwoQualifiers.Notes):
                    return SfcLevelTwoDefines.QualifierNotes;
                case (SfcLevelTwoQualifiers.P1):
                    return SfcLevelTwoDefines.QualifierP1;
                case (SfcLevelTwoQualifiers.N):
                    return SfcLevelTwoDefines.QualifierN;
                case (SfcLevelTwoQualifiers.P0):
                    return SfcLevelTwoDefines.QualifierP0;
                default:
                    // Qualifier values not listed here have no name, and IsSameQualifier treats
                    // them as never matching.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Determines whether is same qualifier.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="qualifier">The qualifier.</param>
        /// <returns>
        /// 	<c>true</c> if [is same qualifier] [the specified qualifier]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSameQualifier(this ISfcLevelTwoEditorParamsOwner e, string qualifier)
        {
            string q = GetQualifierName(e);

            if (string.IsNullOrEmpty(q))
            {
                return false;
            }

            // The comparison ignores case and uses the invariant culture, so the result does not
            // change with the UI culture.
            return string.Compare(q, qualifier, System.StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        /// <summary>
        /// Determines whether this editor has a transition condition.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsQualifierCondition(this ISfcLevelTwoEditorParamsOwner e)
        {
            return e != null &&
                   e.LevelTwoEditorParams != null &&
                   e.LevelTwoEditorParams.IsQualifierCondition;
        }

        /// <summary>
        /// Determines whether this editor has notes.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsQualifierNotes(this ISfcLevelTwoEditorParamsOwner e)
        {
            return e != null &&
                   e.LevelTwoEditorParams != null &&
                   e.LevelTwoEditorParams.IsQualifierNotes;
        }

        /// <summary>
        /// Determines whether is an actionable editor.
        /// </summary>
        public static bool IsQualifierAction(this ISfcLevelTwoEditorParamsOwner e)
        {
            return e != null &&
                   e.LevelTwoEditorParams != null &&
                   e.LevelTwoEditorParams.IsQualifierAction;
        }

        /// <summary>
        /// Determines whether this editor is a P1 qualifier.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsQualifierP1(this ISfcLevelTwoEditorParamsOwner e)
        {
            return e != null &&
                   e.LevelTwoEditorParams != null &&
                   e.LevelTwoEditorParams.IsQualifierP1;
        }

        /// <summary>
        /// Determines whether this editor is a N qualifier.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsQualifierN(this ISfcLevelTwoEditorParamsOwner e)
        {
            return e != null &&
                   e.LevelTwoEditorParams != null &&
                   e.LevelTwoEditorParams.IsQualifierN;
        }

        /// <summary>
        /// Determines whether the specified e is qualifier P0.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <returns>
        /// 	<c>true</c> if the specified e is qualifier P0; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsQualifierP0(this ISfcLevelTwoEditorParamsOwner e)
        {
            return e != null &&
                   e.LevelTwoEditorParams != null &&
                   e.LevelTwoEditorParams.IsQualifierP0;
        }

        #endregion qualifiers specials

        #region languages transforms

        /// <summary>
        /// Translate from PLC language to a level two friendly language.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public static int TranslateProgramLanguageForSfcLevelTwo(ProgramLanguage language)
        {
            switch (language)
            {
                case (ProgramLanguage.IL):
                    // ST has no case of its own and falls to the default, which shares IL's code
                    // 1.
                    return 1;
                case (ProgramLanguage.LD):
                    return 2;
                case (ProgramLanguage.FBD):
                    return 3;
                default:
                    // Any language not listed, including ST, is treated like IL.
                    return 1;
            }
        }

        /// <summary>
        /// Uses document editor as an empty document that contains just
        /// #info=XXXXXX. This function returns either the ST alternative
        /// either that information.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="emptyST">if set to <c>true</c> [empty ST].</param>
        /// <returns>Empty program text.</returns>
        public static string PrepareEmptyProgramText(Edit editor, bool emptyST = true)
        {
            // Returns the marker text an empty FBD or LD document carries. These strings are
            // compared against stored code elsewhere, so they must stay byte-for-byte as written.
            if (editor is EditFBD)
            {
                return "#info=WSED1EDT\r\n#endinfo\r\n";
            }

            if (editor is EditLD)
            {
                return "#info=LDEDIT\r\nBOF\r\nEOF\r\n#endinfo\r\n";
            }

            // For other editors, ST and IL included, the result is an empty string when emptyST is
            // true, or a single CRLF when it is false.
            return emptyST ? string.Empty : "\r\n";
        }

        /// <summary>
        /// Uses document editor as an empty document that contains just
        /// #info=XXXXXX. This function returns either the ST alternative
        /// either that information.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="emptyST">if set to <c>true</c> [empty ST].</param>
        /// <returns>Empty program text.</returns>
        public static string PrepareEmptyProgramText(ProgramLanguage language, bool emptyST = true)
        {
            // The text must stay identical to the editor-based overload above, or the two paths
            // would produce different empty programs.
            if (language == ProgramLanguage.FBD)
            {
                return "#info=WSED1EDT\r\n#endinfo\r\n";
            }

            if (language == ProgramLanguage.LD)
            {
                return "#info=LDEDIT\r\nBOF\r\nEOF\r\n#endinfo\r\n";
            }

            return emptyST ? string.Empty : "\r\n";
        }

        /// <summary>
        /// Gets the level two inner editor text.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <returns>Inner editor text.</returns>
        public static string GetInnerEditorText(Edit editor)
        {
            // Throws if editor is null, since GetText is called without a check.
            string text = editor.GetText();

            if (!string.IsNullOrEmpty(text))
            {
                // Trimming turns whitespace-only text into an empty string, which the next check
                // then replaces with the language's empty template.
                text = text.Trim();
            }

            if (string.IsNullOrEmpty(text))
            {
                text = PrepareEmptyProgramText(editor, true);
            }

            return text;
        }

        #endregion languages transforms
    }
}
