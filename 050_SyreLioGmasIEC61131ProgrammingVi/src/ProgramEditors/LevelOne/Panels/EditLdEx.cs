/*
 * Wraps the ladder editor so that undo keeps the modified flag accurate, and so that the type,
 * symbol and selection getters return empty text when nothing is selected.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    using SyreLio.GmasIEC61131Programming.Wrappers.W5;

    public sealed class EditLdEx : EditLD
    {
        /// <summary>
        /// If the editor was modified before the undo and no undo step remains, the flag is
        /// cleared. If it was unmodified, for example just after a save, undoing moves away from
        /// the saved state, so the flag is set.
        /// </summary>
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

        public override string GetTypeName()
        {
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
