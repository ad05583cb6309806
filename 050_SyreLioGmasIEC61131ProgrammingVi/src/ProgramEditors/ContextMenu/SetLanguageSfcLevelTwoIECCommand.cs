/*
 * Context-menu commands that switch the language of an SFC level-two element to ST, FBD or LD. The
 * abstract base stores the target language and provides helpers that pull the level-two program
 * out of the command parameter and ask the user before existing code is replaced. Each concrete
 * CanExecute rejects read-only or connected projects and elements that already use the target
 * language, and FBD and LD also reject some qualifiers. Each Execute asks for confirmation and
 * then raises the change through ProgrammingModel.FireEditorCommand instead of changing the model
 * itself.
 */
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using System;


namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.ContextMenu
{
    public abstract class SetLanguageSfcLevelTwoIECCommand
                                        : BaseCommandEx
    {
        protected SetLanguageSfcLevelTwoIECCommand(ProgramLanguage changeLanguageTo)
        {
            ChangeLanguageTo = changeLanguageTo;
        }


        /// <summary>
        /// Returns null when the parameter's program container is not an SfcLevelTwoProgramModel.
        /// </summary>
        public SfcLevelTwoProgramModel GetLevelTwoProgram(Object parameter)
        {
            return GetProgramContainer(parameter) as SfcLevelTwoProgramModel;
        }


        /// <summary>
        /// Returns ProgramLanguage.None when no level-two program is found, so a caller cannot tell
        /// a missing program from one that reports None.
        /// </summary>
        public ProgramLanguage GetLevelTwoProgramLanguage(Object parameter)
        {
            SfcLevelTwoProgramModel levlTwoPrm = GetLevelTwoProgram(parameter);
            if (levlTwoPrm != null)
            {
                return levlTwoPrm.LevelTwoLanguage;
            }
            return ProgramLanguage.None;

        }

        /// <summary>
        /// Set once by each concrete command's constructor; the Execute methods pass their own
        /// literal language rather than reading this property.
        /// </summary>
        public ProgramLanguage ChangeLanguageTo { get; protected set; }

        #region view
        /// <summary>
        /// Asks only when there is code to replace: null, empty or whitespace-only code returns
        /// true at once, so an empty element switches without a prompt. Otherwise the answer to the
        /// yes/no question decides whether the caller goes on.
        /// </summary>
        static public bool ShowChangeLanguageQuestion(string code)
        {

            if (string.IsNullOrEmpty(code))
            {
                return true;
            }

            // Trimming catches code made only of spaces or line breaks, which the first
            // IsNullOrEmpty check would pass on to the prompt.
            code = code.Trim();
            if (string.IsNullOrEmpty(code))
            {
                return true;
            }
            return MessageModelHelper.ShowQuestionMessage(Properties.Resources.SetLanguageSfcLevelTwoIECCommand_ShowChangeLanguageQuestion,
                Properties.Resources.SetLanguageSfcLevelTwoIECCommand_ShowChangeLanguageQuestion_Set_language);
        }

        #endregion view
    }



    public sealed class SetStLanguageSfcLevelTwoIECCommand
                                    : SetLanguageSfcLevelTwoIECCommand
    {
        public SetStLanguageSfcLevelTwoIECCommand()
            : base(ProgramLanguage.ST)
        {
        }

        public override void Execute(Object parameter)
        {
            // The programming model and the level-two program must both come from the parameter;
            // if either is missing, Execute does nothing.
            ProgrammingModel toolModel = GetProgrammingModel(parameter);
            if (toolModel == null)
            {
                return;
            }

            SfcLevelTwoProgramModel levelTwo = GetLevelTwoProgram(parameter);
            if (levelTwo == null)
            {
                return;
            }

            // The question comes before the editor command, so declining leaves the element and
            // its code untouched.
            if (!ShowChangeLanguageQuestion(levelTwo.LevelTwoCode))
            {
                return;
            }

            toolModel.FireEditorCommand(new EditorCommandLevelTwoLanguageArgv(levelTwo, ProgramLanguage.ST));
        }




        /// <summary>
        /// Unlike FBD and LD, this command checks no step qualifiers. It is enabled only when the
        /// current language is not ST, IL or None, so IL code is never offered ST and an element
        /// with no language is never offered it either.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            ProgrammingModel toolModel = GetProgrammingModel(parameter);
            if (toolModel == null)
            {
                return false;
            }

            SfcLevelTwoProgramModel levelTwo = GetLevelTwoProgram(parameter);
            if (levelTwo == null)
            {
                return false;
            }

            ProgramModel program = levelTwo.Program;
            // A missing program, a missing project, a read-only project or a connected project
            // disables the command.
            if ((program == null) || (program.Project == null) || program.Project.ReadOnly || program.Project.IsProjectConnected)
            {
                return false;
            }

            // Set command only if langauge is different
            return (levelTwo.LevelTwoLanguage != ProgramLanguage.ST) &&
                    (levelTwo.LevelTwoLanguage != ProgramLanguage.IL) &&
                    (levelTwo.LevelTwoLanguage != ProgramLanguage.None);
        }

    }


    public sealed class SetFbdLanguageSfcLevelTwoIECCommand
                                    : SetLanguageSfcLevelTwoIECCommand
    {
        public SetFbdLanguageSfcLevelTwoIECCommand()
            : base(ProgramLanguage.FBD)
        {
        }


        public override void Execute(Object parameter)
        {
            ProgrammingModel toolModel = GetProgrammingModel(parameter);
            if (toolModel == null)
            {
                return;
            }

            SfcLevelTwoProgramModel levelTwo = GetLevelTwoProgram(parameter);
            if (levelTwo == null)
            {
                return;
            }

            if (!ShowChangeLanguageQuestion(levelTwo.LevelTwoCode))
            {
                return;
            }

            // Same flow as the ST command; only the target language differs.
            toolModel.FireEditorCommand(new EditorCommandLevelTwoLanguageArgv(levelTwo, ProgramLanguage.FBD));
        }




        /// <summary>
        /// Beyond the project gate and the same-language check, a step is refused when it is an
        /// action or notes qualifier, and any other element when it is a condition or notes
        /// qualifier. Example: a non-step condition element currently in ST cannot become FBD, but
        /// the LD command still allows it.
        /// </summary>
        public override bool CanExecute(Object parameter)
        {
            ProgrammingModel toolModel = GetProgrammingModel(parameter);
            if (toolModel == null)
            {
                return false;
            }

            SfcLevelTwoProgramModel levelTwo = GetLevelTwoProgram(parameter);
            if (levelTwo == null)
            {
                return false;
            }

            ProgramModel program = levelTwo.Program;

            if ((program == null) || (program.Project == null) || program.Project.ReadOnly || program.Project.IsProjectConnected)
            {
                return false;
            }

            // Set command only if langauge is different
            if (levelTwo.LevelTwoLanguage == ProgramLanguage.FBD)
            {
                return false;
            }

            // Samll check in step name. At this point we want to avoid action and notes
            if (levelTwo.IsStep)
            {
                if (levelTwo.IsQualifierAction)
                {
                    return false;
                }
                if (levelTwo.IsQualifierNotes)
                {
                    return false;
                }

            }
            else
            {
                if (levelTwo.IsQualifierCondition)
                {
                    return false;
                }
                if (levelTwo.IsQualifierNotes)
                {
                    return false;
                }
            }

            return true;
        }


    }


    public sealed class SetLdLanguageSfcLevelTwoIECCommand
                                    : SetLanguageSfcLevelTwoIECCommand
    {
        public SetLdLanguageSfcLevelTwoIECCommand()
            : base(ProgramLanguage.LD)
        {
        }

        public override void Execute(Object parameter)
        {
            ProgrammingModel toolModel = GetProgrammingModel(parameter);
            if (toolModel == null)
            {
                return;
            }

            SfcLevelTwoProgramModel levelTwo = GetLevelTwoProgram(parameter);
            if (levelTwo == null)
            {
                return;
            }

            if (!ShowChangeLanguageQuestion(levelTwo.LevelTwoCode))
            {
                return;
            }

            // Raised as an editor command, like the ST and FBD variants.
            toolModel.FireEditorCommand(new EditorCommandLevelTwoLanguageArgv(levelTwo, ProgramLanguage.LD));
        }




        public override bool CanExecute(Object parameter)
        {
            ProgrammingModel toolModel = GetProgrammingModel(parameter);
            if (toolModel == null)
            {
                return false;
            }

            SfcLevelTwoProgramModel levelTwo = GetLevelTwoProgram(parameter);
            if (levelTwo == null)
            {
                return false;
            }

            ProgramModel program = levelTwo.Program;

            if ((program == null) || (program.Project == null) || program.Project.ReadOnly || program.Project.IsProjectConnected)
            {
                return false;
            }

            // Set command only if langauge is different
            if (levelTwo.LevelTwoLanguage == ProgramLanguage.LD)
            {
                return false;
            }

            // Samll check in step name. At this point we want to avoid action and notes
            if (levelTwo.IsStep)
            {
                if (levelTwo.IsQualifierAction)
                {
                    return false;
                }
                if (levelTwo.IsQualifierNotes)
                {
                    return false;
                }
            }
            else
            {
                // Unlike the FBD command, a non-step element is refused here only when it is a
                // notes qualifier; condition qualifiers are allowed.
                if (levelTwo.IsQualifierNotes)
                {
                    return false;
                }
            }

            return true;
        }

    }
}
