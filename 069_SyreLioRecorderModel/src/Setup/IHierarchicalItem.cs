/*
 * Describes a named, colored tree node whose child nodes sit in an observable collection and which
 * raises property-change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SyreLio.Recorder.Model.Setup
{
    public interface IHierarchicalItem : INotifyPropertyChanged
    {
        string Name { get; set; }
        string HtmlColor { get; set; }
        ObservableCollection<IHierarchicalItem> Items { get; set; }
    }
}
