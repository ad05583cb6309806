// ReSharper disable once CheckNamespace
namespace SyreLio.Core.UI.WPF.Behaviors
{
    using System.Windows;

    public interface IDropTarget
    {
        /// <summary>
        /// Returns the drag-drop effects allowed for a source; Drop then receives the chosen
        /// effects.
        /// </summary>
        DragDropEffects CanDrop(IDragSource dragObject);
        void Drop(IDragSource data, DragDropEffects dragDropEffects);
    }
}
