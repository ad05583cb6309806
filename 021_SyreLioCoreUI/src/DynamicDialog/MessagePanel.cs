using System;
using System.Windows.Forms;

namespace SyreLio.Core.UI.DynamicDialog
{
    /// <summary>
    /// Shows a modal DynamicDialog (title, text, icon, up to three buttons) and returns the
    /// result of the button pressed (None when the window is closed without a button). Calls
    /// from another thread are run on the application's UI thread. The dialog is owned by the
    /// active window, or, for the MainApplication variants, always by the main window.
    /// </summary>
    public static class MessagePanel
    {
        public static DialogResult ShowMessagePanel(string title, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(() => new DynamicDialogViewModel(title, Lines(text), buttons, icon), false);
        }

        public static DialogResult ShowMessagePanel(string title, string text, DialogButtonModel[] buttons, MessageBoxIcon icon)
        {
            return Show(() => new DynamicDialogViewModel(title, Lines(text), buttons, icon), false);
        }

        public static DialogResult ShowMessagePanelMainApplication(string title, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(() => new DynamicDialogViewModel(title, Lines(text), buttons, icon), true);
        }

        public static DialogResult ShowErrorMessagePanel(string title, string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Error);
        }

        public static DialogResult ShowErrorMessagePanelMainApplication(string title, string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return ShowMessagePanelMainApplication(title, text, buttons, MessageBoxIcon.Error);
        }

        public static DialogResult ShowWarningMessagePanel(string title, string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Warning);
        }

        public static DialogResult ShowWarningMessagePanel(string title, string text, params DialogButtonModel[] buttons)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Warning);
        }

        public static DialogResult ShowInfoMessagePanel(string title, string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Information);
        }

        public static DialogResult ShowInfoMessagePanel(string title, string text, params DialogButtonModel[] buttons)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Information);
        }

        public static DialogResult ShowQuestionMessagePanel(string title, string text, MessageBoxButtons buttons)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Question);
        }

        public static DialogResult ShowQuestionMessagePanel(string title, string text, params DialogButtonModel[] buttons)
        {
            return ShowMessagePanel(title, text, buttons, MessageBoxIcon.Question);
        }

        private static string[] Lines(string text)
        {
            return new[] { text ?? string.Empty };
        }

        private static DialogResult Show(Func<DynamicDialogViewModel> createViewModel, bool mainWindowOwner)
        {
            System.Windows.Application application = System.Windows.Application.Current;
            if (application != null && !application.Dispatcher.CheckAccess())
            {
                return application.Dispatcher.Invoke(
                    new Func<DialogResult>(() => Show(createViewModel, mainWindowOwner)));
            }

            DynamicDialogViewModel viewModel = createViewModel();
            DynamicDialogWindow window = new DynamicDialogWindow(viewModel);

            if (application != null && MainWindowHolder.Instance.MainWindow != null)
            {
                if (mainWindowOwner)
                {
                    VisualHelper.CenterInMainWindowMainOwner(window);
                }
                else
                {
                    VisualHelper.CenterInMainWindow(window);
                }
            }

            window.ShowDialog();
            return viewModel.DynamicDialogResult;
        }
    }
}
