using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.Core.UI
{
    /// <summary>
    /// Observable list that views bind to (tree lists, progress lists, context menus). Its
    /// CollectionChanged event and OnCollectionChanged stay overridable, so derived lists such as
    /// MTObservableCollection can choose how and on which thread notices are delivered.
    /// </summary>
    public class BetterObservableCollectionUI<T> : ObservableCollection<T>
    {
        public BetterObservableCollectionUI()
        {
        }

        public BetterObservableCollectionUI(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
