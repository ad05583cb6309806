/*
 * Argument for an Undo command on the given POU; it adds no data.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandUndoArgv : EditorCommandArgv
    {
        public EditorCommandUndoArgv(IProjectContainer pou)
            : base(EditorCommandType.Undo, pou)
        {
        }
    }
}
