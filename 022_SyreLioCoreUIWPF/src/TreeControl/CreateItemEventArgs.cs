using System.Windows;

namespace SyreLio.Core.UI.WPF.TreeControl
{
    /// <summary>
    /// Carries the container a TreeItemControl has just created for a child item, so handlers up
    /// the tree can configure it before it is used.
    /// </summary>
    public class CreateItemEventArgs : RoutedEventArgs
    {
        public TreeItemControl Item { get; set; }
    }
}
