using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Runs when a property of the model behind a PropertyGridVM changes (propertyName null for a
    /// full refresh) and adapts the rows; refresh tells the grid that the list changed.
    /// </summary>
    public interface IModelPropertyChangedHandler
    {
        void Execute(INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh);
    }
}
