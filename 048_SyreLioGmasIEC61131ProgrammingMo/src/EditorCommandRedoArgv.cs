/*
 * Argument for a Redo command on the given POU; it adds no data.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandRedoArgv : EditorCommandArgv
    {
        public EditorCommandRedoArgv(IProjectContainer pou)
            : base(EditorCommandType.Redo, pou)
        {
        }
    }
}
