// ReSharper disable once CheckNamespace
namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Signature for handlers notified when a range selection changes.
    /// </summary>
    public delegate void RangeSelectionChangedEventHandler(object sender, RangeSelectionChangedEventArgs e);
}
