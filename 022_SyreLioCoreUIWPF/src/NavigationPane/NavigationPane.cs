namespace SyreLio.Core.UI.WPF.NavigationPane
{
    using System.Windows;
    using System.Windows.Controls;
    using SyreLio.Core.UI.WPF.NavigationPane.Controls;
    using SyreLio.Core.UI.WPF.NavigationPane.Utils;

    /// <summary>
    /// Side pane holding the tool items; it can be minimized to a narrow strip and restored to
    /// its former width. (The class carries the namespace's name, so code in the
    /// NavigationPane.* namespaces reaches it as NavigationPane.)
    /// </summary>
    public class NavigationPane : HeaderedItemsControl, IMinimizeHelped
    {
        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register("IsMinimized", typeof(bool), typeof(NavigationPane),
                new UIPropertyMetadata(false, IsMinimizedChangedCallback));

        private readonly MinimizeHelper _resizeHelper;

        public NavigationPane()
        {
            _resizeHelper = new MinimizeHelper(this);
        }

        /// <summary>
        /// Raised after the pane was minimized or restored, with the new state and width.
        /// </summary>
        public event ChangedSize MinimizedChanged;

        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        public MinimizeHelper ResizeHelper
        {
            get { return _resizeHelper; }
        }

        public void OnIsMinimizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ResizeHelper.Minimize();
            }
            else
            {
                ResizeHelper.Restore();
            }

            if (MinimizedChanged != null)
            {
                MinimizedChanged((bool)e.NewValue, Width);
            }
        }

        private static void IsMinimizedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var helped = d as IMinimizeHelped;
            if (helped != null)
            {
                helped.OnIsMinimizedChanged(d, e);
            }
        }
    }
}
