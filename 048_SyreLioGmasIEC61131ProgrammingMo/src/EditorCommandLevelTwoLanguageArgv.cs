/*
 * Argument for a command that switches a POU's level-two language; the target can only be changed
 * by this class or its subclasses.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandLevelTwoLanguageArgv : EditorCommandArgv
    {
        public EditorCommandLevelTwoLanguageArgv(IProjectContainer pou, ProgramLanguage changeLanguageTo)
            : base(EditorCommandType.LevelTwoLanguage, pou)
        {
            ChangeLanguageTo = changeLanguageTo;
        }

        public ProgramLanguage ChangeLanguageTo { get; protected set; }
    }
}
