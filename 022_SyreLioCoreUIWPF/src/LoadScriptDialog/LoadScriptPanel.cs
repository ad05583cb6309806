using System.Windows;
using System.Windows.Controls;
using CoreResources = SyreLio.Core.Resources.Properties.Resources;

namespace SyreLio.Core.UI.WPF.LoadScriptDialog
{
    /// <summary>
    /// Asks how a script loaded from a file joins the one already open: appended to it, in its
    /// place, or not loaded at all.
    /// </summary>
    public static class LoadScriptPanel
    {
        /// <summary>
        /// Shows the question modally; closing the window counts as Cancel.
        /// </summary>
        public static LoadScriptDialogAction ShowDialog()
        {
            var result = LoadScriptDialogAction.Cancel;
            var window = new Window
            {
                Title = CoreResources.LoadScriptDialog_Title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(CreateButton(window, CoreResources.LoadScriptDialog_Append, LoadScriptDialogAction.Append, r => result = r, true));
            buttons.Children.Add(CreateButton(window, CoreResources.LoadScriptDialog_Replace, LoadScriptDialogAction.Replace, r => result = r, false));
            var cancel = CreateButton(window, CoreResources.LoadScriptDialog_Cancel, LoadScriptDialogAction.Cancel, r => result = r, false);
            cancel.IsCancel = true;
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(12), MaxWidth = 420 };
            panel.Children.Add(new TextBlock { Text = CoreResources.LoadScriptDialog_Content, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 6) });
            panel.Children.Add(new TextBlock { Text = CoreResources.LoadScriptDialog_SelectNextOperation, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(buttons);
            window.Content = panel;

            if (MainWindowHolder.Instance.MainWindow != null)
            {
                VisualHelper.CenterInMainWindow(window);
            }

            window.ShowDialog();
            return result;
        }

        private static Button CreateButton(Window window, string text, LoadScriptDialogAction action, System.Action<LoadScriptDialogAction> choose, bool isDefault)
        {
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(6, 0, 0, 0), IsDefault = isDefault };
            button.Click += (s, e) =>
            {
                choose(action);
                window.Close();
            };
            return button;
        }
    }
}
