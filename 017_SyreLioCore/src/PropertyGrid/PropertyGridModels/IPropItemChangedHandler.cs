using System.Collections.ObjectModel;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Runs when the row it is attached to changes and adapts the other rows of the list;
    /// refresh tells the grid that rows were added, removed or re-limited.
    /// </summary>
    public interface IPropItemChangedHandler
    {
        void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh);
    }
}
