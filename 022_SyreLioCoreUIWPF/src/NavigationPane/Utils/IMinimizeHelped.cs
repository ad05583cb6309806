namespace SyreLio.Core.UI.WPF.NavigationPane.Utils
{
    using System.Windows;

    /// <summary>
    /// Indicates better control that might be minimized
    /// </summary>
    public interface IMinimizeHelped
    {
        /// <summary>
        /// Supplies the helper that handles minimizing this control.
        /// </summary>
        MinimizeHelper ResizeHelper
        {
            get;
        }

        /// <summary>
        /// Handler to call when the minimized state changes.
        /// </summary>
        void OnIsMinimizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e);
    }
}
