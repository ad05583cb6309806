namespace SyreLio.Core.UI.WPF.NavigationPane.Controls
{
    /// <summary>
    /// Represents the misc button check mode when used in <see cref="NavigationPane"/>
    /// </summary>
    public enum NavigationPaneButtonCheckMode
    {
        /// <summary>
        /// CheckUncheck lets a second click clear the check; Check only sets it.
        /// </summary>
        None            = 0,
        Check           = 1,
        CheckUncheck    = 2
    }
}
