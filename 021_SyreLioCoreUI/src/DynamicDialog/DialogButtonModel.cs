using System.Windows.Forms;

namespace SyreLio.Core.UI.DynamicDialog
{
    /// <summary>
    /// One button of a DynamicDialog: its text, the result it returns, whether it is shown
    /// (Enabled), whether Enter presses it (Accepted), whether it gets the OK style and whether
    /// Escape presses it (IsCancel).
    /// </summary>
    public class DialogButtonModel
    {
        public DialogButtonModel()
        {
            Enabled = true;
        }

        public DialogButtonModel(string text, DialogResult dialogResult, bool enabled = true, bool accepted = false,
                                 bool isOKButton = false, bool isCancel = false)
        {
            Text = text;
            DialogResult = dialogResult;
            Enabled = enabled;
            Accepted = accepted;
            IsOKButton = isOKButton;
            IsCancel = isCancel;
        }

        public string Text { get; set; }

        public DialogResult DialogResult { get; set; }

        public bool Enabled { get; set; }

        public bool Accepted { get; set; }

        public bool IsOKButton { get; set; }

        public bool IsCancel { get; set; }
    }
}
