using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Core.UI.WPF.ToolTipWithF1Help
{
    /// <summary>
    /// A tooltip that tells the user F1 opens help about what it shows. While it is open,
    /// ToolTipWithF1Helper holds its HelpKey, so the F1 handler opens that help page.
    /// </summary>
    public class ToolTipWithF1Help : ToolTip
    {
        public static readonly DependencyProperty HelpKeyProperty =
            DependencyProperty.Register("HelpKey", typeof(string), typeof(ToolTipWithF1Help), new UIPropertyMetadata(null));

        public ToolTipWithF1Help()
        {
            // The content is shown with the F1 hint under it.
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding());
            var hint = new FrameworkElementFactory(typeof(TextBlock));
            hint.SetValue(TextBlock.TextProperty, Properties.Resources.PressF1forMoreHelp);
            hint.SetValue(TextBlock.FontStyleProperty, FontStyles.Italic);
            hint.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 4, 0, 0));
            panel.AppendChild(content);
            panel.AppendChild(hint);
            ContentTemplate = new DataTemplate { VisualTree = panel };
        }

        public string HelpKey
        {
            get { return (string)GetValue(HelpKeyProperty); }
            set { SetValue(HelpKeyProperty, value); }
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            ToolTipWithF1Helper.HelpKey = HelpKey;
            ToolTipWithF1Helper.IsThereToolTipOpen = true;
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);
            ToolTipWithF1Helper.IsThereToolTipOpen = false;
        }
    }
}
