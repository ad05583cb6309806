namespace SyreLio.Core.UI.WPF.NavigationPane.Controls
{
    /// <summary>
    /// Changed size method
    /// </summary>
    public delegate void ChangedSize(bool value, double width);
}
