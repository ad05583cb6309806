/*
 * Exposes a settable collection of tool objects of any type.
 */
namespace SyreLio.Core.UI.WPF.NavigationPane.Interface
{
    public interface ITool
    {
        BetterObservableCollectionUI<object> Tools { get; set; }
    }
}
