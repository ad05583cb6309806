/*
 * Argument for a Select All command on the given POU; it adds no data.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandSelectAllArgv : EditorCommandArgv
    {
        public EditorCommandSelectAllArgv(IProjectContainer pou)
            : base(EditorCommandType.SelectAll, pou)
        {
        }
    }
}
