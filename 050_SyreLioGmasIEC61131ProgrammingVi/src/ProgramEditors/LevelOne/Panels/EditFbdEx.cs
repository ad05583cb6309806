/*
 * Specializes the FBD editor panel so that undo keeps the modified flag in step with the undo
 * history, and so that the type, symbol and selected-text queries return an empty string when
 * nothing is selected.
 */
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    public sealed class EditFbdEx : EditFBD
    {
        public override void Undo()
        {
            var before = IsModified();
            base.Undo();
            // If the panel was modified and this undo empties the history, the panel becomes
            // unmodified again; undoing from an unmodified state counts as a change.
            if (before)
            {
                if (!CanUndo())
                {
                    base.SetModified(false);
                }
            }
            else
            {
                base.SetModified(true);
            }
        }

        public override string GetTypeName()
        {
            // With no selection, the base lookup is skipped.
            if (!HasSelection())
            {
                return string.Empty;
            }
            return base.GetTypeName();
        }

        public override string GetSymbolName()
        {
            if (!HasSelection())
            {
                return string.Empty;
            }
            return base.GetSymbolName();
        }

        public override string GetSelText()
        {
            if (!HasSelection())
            {
                return string.Empty;
            }
            return base.GetSelText();
        }
    }
}
