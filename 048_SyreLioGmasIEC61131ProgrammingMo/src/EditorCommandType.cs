/*
 * Editor commands, numbered 0 to 7: the clipboard and selection actions, undo and redo, find, and
 * LevelTwoLanguage.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public enum EditorCommandType : int
    {
        Cut                 = 0,
        Copy                = 1,
        Paste               = 2,
        SelectAll           = 3,
        Undo                = 4,
        Redo                = 5,
        Find                = 6,
        LevelTwoLanguage    = 7
    }
}
