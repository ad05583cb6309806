// ReSharper disable once CheckNamespace
namespace SyreLio.Core.UI.WPF.Behaviors
{
    /// <summary>
    /// Marks a data item that may be dragged from a tree (see TreeViewDragAndDrop); a drop
    /// target decides by its own type checks whether it accepts it.
    /// </summary>
    public interface IDragSource
    {
    }
}
