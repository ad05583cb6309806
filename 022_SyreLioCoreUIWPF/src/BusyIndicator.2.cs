namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Define a delegate for busy indicating
    /// </summary>
    /// <param name="isBusy">Whether the application is busy.</param>
    /// <param name="text">The text to show while busy.</param>
    public delegate void BusyIndicatorChanged(bool isBusy, string text);
}
