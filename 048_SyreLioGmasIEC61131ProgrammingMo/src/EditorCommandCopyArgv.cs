/*
 * Argument for a Copy command on the given POU; it adds no data.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandCopyArgv : EditorCommandArgv
    {
        public EditorCommandCopyArgv(IProjectContainer pou)
            : base(EditorCommandType.Copy, pou)
        {
        }
    }
}
