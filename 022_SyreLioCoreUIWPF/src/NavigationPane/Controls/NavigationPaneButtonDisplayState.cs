namespace SyreLio.Core.UI.WPF.NavigationPane.Controls
{
    /// <summary>
    /// Represents the misc button display state when used in <see cref="NavigationPane"/>
    /// </summary>
    public enum NavigationPaneButtonDisplayState
    {
        /// <summary>
        /// Explicit values keep the states stable wherever they are stored or compared as numbers.
        /// </summary>
        Normal      = 0,
        Checked     = 1,
        Over        = 2,
        Pressed     = 3
    }
}
