/*
 * Declares a find dialog's contract: search text, an untyped history list, a find-next step that
 * reports ok, not-found or error, and showing the dialog.
 */
using System.Collections;

namespace SyreLio.DriveProgramming.Model.Interface
{
    public enum FindNextResult
    {
        Ok,
        NotFound,
        Error
    }

    public interface IFindDialogForm
    {
        ArrayList History { get; }

        string SearchText { get; set; }

        FindNextResult FindNext();

        void SelectTextAndFocus();

        void Show();
    }
}
