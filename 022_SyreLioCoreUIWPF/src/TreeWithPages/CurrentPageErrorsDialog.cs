namespace SyreLio.Core.UI.WPF.TreeWithPages
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Lists the errors of the current page, one per line, with a button that closes it.
    /// </summary>
    public class CurrentPageErrorsDialog : Window
    {
        private readonly ListBox _list = new ListBox { MinHeight = 80, Margin = new Thickness(0, 0, 0, 8) };

        public CurrentPageErrorsDialog()
        {
            Title = "Errors";
            Width = 480;
            Height = 300;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var close = new Button { Content = "OK", MinWidth = 80, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (s, e) => Close();
            var panel = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            panel.Children.Add(_list);
            Content = panel;
        }

        public IList<string> Errors
        {
            get { return _list.ItemsSource as IList<string>; }
            set { _list.ItemsSource = value; }
        }
    }
}
