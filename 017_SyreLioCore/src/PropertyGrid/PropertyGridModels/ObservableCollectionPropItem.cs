/*
 * A collection of property items that can also be read and written by property name. The lookup is
 * done by PropertyGridUtils.GetProperty.
 */
using SyreLio.Core.PropertyGrid.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public class ObservableCollectionPropItem : ObservableCollection<IPropItem>
    {
        public ObservableCollectionPropItem() : base() { }

        public ObservableCollectionPropItem(IList<IPropItem> list) : base(list) { }

        public object this[string name]
        {
            get { return PropertyGridUtils.GetProperty(this, name); }
            set
            {
                // An unknown name is skipped by the null check. Any exception from the lookup or
                // from SetValue is swallowed, so assigning through this indexer does not throw.
                try
                {
                    PropertyGridUtils.GetProperty(this, name)?.SetValue(value);
                }
                catch
                {
                }
            }
        }
    }
}
