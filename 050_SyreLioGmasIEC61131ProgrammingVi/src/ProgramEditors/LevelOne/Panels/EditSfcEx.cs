/*
 * Wraps the SFC editor so that undo clears the modified flag once a modified document has no undo
 * steps left, and sets the flag when undoing an unmodified one.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    using SyreLio.GmasIEC61131Programming.Wrappers.W5;

    public sealed class EditSfcEx : EditSFC
    {
        public override void Undo()
        {
            var special = IsModified();
            base.Undo();
            if (special)
            {
                if (!CanUndo())
                {
                    SetModified(false);
                }
            }
            else
            {
                SetModified(true);
            }
        }
    }
}
