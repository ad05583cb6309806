/*
 * Argument for a Paste command on the given POU; it adds no data.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandPasteArgv : EditorCommandArgv
    {
        public EditorCommandPasteArgv(IProjectContainer pou)
            : base(EditorCommandType.Paste, pou)
        {
        }
    }
}
