namespace SyreLio.Core.UI.WPF.NavigationPane.Controls
{
    /// <summary>
    /// Represents the navigation pane item display type
    /// </summary>
    public enum NavigationPaneItemDisplayType
    {
        /// <summary>
        /// Undefined is zero, so the default value of this type means no display type was chosen.
        /// </summary>
        Undefined    = 0,
        Large        = 1,
        Small        = 2
    }
}
