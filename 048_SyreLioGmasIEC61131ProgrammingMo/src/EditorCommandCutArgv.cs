/*
 * Argument for a Cut command on the given POU; it adds no data.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandCutArgv : EditorCommandArgv
    {
        public EditorCommandCutArgv(IProjectContainer pou)
            : base(EditorCommandType.Cut, pou)
        {
        }
    }
}
