using SyreLio.Core.Base.Elements;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// Converts an existing editor into a program model.
    /// </summary>
    public class SfcLevelTwoProgramModel : ProgramContainer, IBreakpointContext, ISfcLevelTwoEditorParamsOwner
    {
        /// <summary>
        /// The name passed to the base constructor is computed before LevelTwoEditor is set. So the
        /// name is fixed when the model is built and does not follow later changes to the
        /// qualifier.
        /// </summary>
        private ProgramLanguage levelTwoLanguage;

        /// <summary>
        /// The model only wraps an existing editor. Step, transition and qualifier state all live
        /// in that editor, not in this object.
        /// </summary>
        public SfcLevelTwoProgramModel(ProgramModel program, IBaseEditor baseEditor)
            : base(MakeSfcLevelTwoProgramName(program, baseEditor), program)
        {
            LevelTwoEditor = baseEditor;
        }

        /// <summary>
        /// Gets or sets the level two editor params.
        /// </summary>
        /// <value>The level two editor params.</value>
        public SfcLevelTwoEditorParams LevelTwoEditorParams
        {
            get
            {
                // Both the getter and setter forward to the wrapped editor. If the editor is not a
                // params owner, reads give null and writes are ignored.
                var e = LevelTwoEditor as ISfcLevelTwoEditorParamsOwner;
                if (e != null)
                {
                    return e.LevelTwoEditorParams;
                }

                return null;
            }

            set
            {
                var e = LevelTwoEditor as ISfcLevelTwoEditorParamsOwner;
                if (e != null)
                {
                    e.LevelTwoEditorParams = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the level two editor behind the scenes.
        /// </summary>
        public IBaseEditor LevelTwoEditor { get; set; }

        /// <summary>
        /// Determines whether this instance is step.
        /// </summary>
        /// <value><c>true</c> if this instance is step; otherwise, <c>false</c>.</value>
        public bool IsStep
        {
            get
            {
                return SfcLevelTwoHelper.IsStep(this);
            }
        }

        /// <summary>
        /// Determines whether this instance is transition.
        /// </summary>
        /// <value><c>true</c> if this instance is transition; otherwise, <c>false</c>.</value>
        public bool IsTransition
        {
            get
            {
                return SfcLevelTwoHelper.IsTransition(this);
            }
        }

        /// <summary>
        /// Gets the step reference.
        /// </summary>
        /// <value>The step reference.</value>
        public int StepReference
        {
            get
            {
                return SfcLevelTwoHelper.GetStep(this);
            }
        }

        /// <summary>
        /// Gets the transition reference.
        /// </summary>
        /// <value>The transition reference.</value>
        public int TransitionReference
        {
            get
            {
                return SfcLevelTwoHelper.GetTransition(this);
            }
        }

        /// <summary>
        /// Gets the level two qualifier.
        /// </summary>
        /// <value>The level two qualifier.</value>
        public int LevelTwoQualifier
        {
            get
            {
                return SfcLevelTwoHelper.GetQualifier(this);
            }
        }

        /// <summary>
        /// Gets the name of the level two qualifier.
        /// </summary>
        public string LevelTwoQualifierName
        {
            get
            {
                return SfcLevelTwoHelper.GetQualifierName(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier condition.
        /// </summary>
        /// <value>True if editor has a transition condition qualifier</value>
        public bool IsQualifierCondition
        {
            get
            {
                return SfcLevelTwoHelper.IsQualifierCondition(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier notes.
        /// </summary>
        /// <value>True if editor has a notes qualifier</value>
        public bool IsQualifierNotes
        {
            get
            {
                return SfcLevelTwoHelper.IsQualifierNotes(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier action.
        /// </summary>
        /// <value>True if editor has an action qualifier</value>
        public bool IsQualifierAction
        {
            get
            {
                return SfcLevelTwoHelper.IsQualifierAction(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier P1.
        /// </summary>
        ///  <value>True if editor has a P1 qualifier</value>
        public bool IsQualifierP1
        {
            get
            {
                return SfcLevelTwoHelper.IsQualifierP1(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier N.
        /// </summary>
        ///  <value>True if editor has a N qualifier</value>
        public bool IsQualifierN
        {
            get
            {
                return SfcLevelTwoHelper.IsQualifierN(this);
            }
        }

        /// <summary>
        /// Gets a value indicating whether is qualifier P0.
        /// </summary>
        ///  <value>True if editor has a P0 qualifier</value>
        public bool IsQualifierP0
        {
            get
            {
                return SfcLevelTwoHelper.IsQualifierP0(this);
            }
        }

        /// <summary>
        /// Gets or sets the level two code.
        /// </summary>
        /// <value>The level two code.</value>
        public string LevelTwoCode { get; set; }

        /// <summary>
        /// Gets or sets the level two language.
        /// </summary>
        /// <value>The level two language.</value>
        public ProgramLanguage LevelTwoLanguage
        {
            get
            {
                return levelTwoLanguage;
            }

            set
            {
                levelTwoLanguage = value;
            }
        }

        #region IBreakpointContext Members

        /// <summary>
        /// Stores the breakpoint context state for a container.
        /// </summary>
        public BreakpointLocation BreakpointContext
        {
            get
            {
                // Breakpoint state belongs to the wrapped Program, not to this container. The cast
                // fails at compile time unless ProgramModel implements IBreakpointContext.
                IBreakpointContext context = Program;
                if (context == null)
                {
                    return null;
                }

                return context.BreakpointContext;
            }

            set
            {
                IBreakpointContext context = Program;
                if (context != null)
                {
                    context.BreakpointContext = value;
                }
            }
        }

        #endregion IBreakpointContext Members

        /// <summary>
        /// Makes the SFC level two program.
        /// </summary>
        /// <param name="program">The program.</param>
        /// <param name="baseEditor">The base editor.</param>
        /// <returns></returns>
        public static SfcLevelTwoProgramModel MakeSfcLevelTwoProgram(ProgramModel program, IBaseEditor baseEditor)
        {
            // Returns null for anything but an SFC program with an editor, so callers must check
            // the result.
            if (program == null ||
                program.ProgramLanguage != ProgramLanguage.SFC ||
                baseEditor == null)
            {
                return null;
            }

            // The code and language are captured once, at this point. Later edits in the inner
            // editor do not update LevelTwoCode.
            var levelTwo = new SfcLevelTwoProgramModel(program, baseEditor)
            {
                LevelTwoCode = GetLevelTwoCode(baseEditor),
                LevelTwoLanguage = GetLevelTwoLanguage(baseEditor)
            };

            return levelTwo;
        }

        /// <summary>
        /// Makes the name of the SFC level two program.
        /// </summary>
        /// <param name="program">The program.</param>
        /// <param name="baseEditor">The base editor.</param>
        /// <returns></returns>
        public static string MakeSfcLevelTwoProgramName(ProgramModel program, IBaseEditor baseEditor)
        {
            if (program == null || baseEditor == null)
            {
                return string.Empty;
            }

            // Format example: a program named Main whose editor is step 5 with qualifier 32
            // becomes "Main (Step: 5 - 32)".
            string programName = program.Name;

            var so = baseEditor as ISfcLevelTwoEditorParamsOwner;
            if (so == null)
            {
                // An editor that is not a params owner gives an empty name, not the bare program
                // name.
                return string.Empty;
            }

            // An owner with no params is not a step, so it is labelled as "Transition: 0".
            programName += SfcLevelTwoHelper.IsStep(so) ?
                (" (Step: " + SfcLevelTwoHelper.GetStep(so)) :
                (" (Transition: " + SfcLevelTwoHelper.GetTransition(so));

            programName += " - " + SfcLevelTwoHelper.GetQualifier(so) + ")";
            return programName;
        }

        /// <summary>
        /// Builds the program text, based on a level one editor.
        /// </summary>
        /// <param name="baseEditor">The editor.</param>
        /// <returns>Level Two code</returns>
        public static string GetLevelTwoCode(IBaseEditor baseEditor)
        {
            // The cast throws when baseEditor does not implement IPOUEditor. Only a null editor or
            // a null inner editor gets the fallback text.
            if (baseEditor == null || ((IPOUEditor)baseEditor).InnerEditor == null)
            {
                // This fallback is LF then CR. It does not match the CRLF that
                // PrepareEmptyProgramText uses.
                return "\n\r";
            }

            return ((IPOUEditor)baseEditor).InnerEditor.GetText();
        }

        /// <summary>
        /// Builds the program language, based on a level one editor.
        /// </summary>
        /// <param name="baseEditor">The editor.</param>
        /// <returns>Level two language.</returns>
        public static ProgramLanguage GetLevelTwoLanguage(IBaseEditor baseEditor)
        {
            if (baseEditor is FbdEditor ||
                baseEditor is FbdEditorPanel)
            {
                return ProgramLanguage.FBD;
            }

            if (baseEditor is LdEditor ||
                baseEditor is LdEditorPanel)
            {
                return ProgramLanguage.LD;
            }

            if (baseEditor is StEditor ||
                baseEditor is StEditorPanel ||
                baseEditor is IlEditor ||
                baseEditor is IlEditorPanel)
            {
                // ST editors are reported as IL, which matches
                // TranslateProgramLanguageForSfcLevelTwo treating ST like IL.
                return ProgramLanguage.IL;
            }

            // Any editor type not listed, null included, is reported as NOTES.
            return ProgramLanguage.None;
        }
    }
}
