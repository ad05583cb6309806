using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio
{
    /// <summary>
    /// The observable collection the models use; it stands in the root namespace, where every
    /// part finds it without a using.
    /// </summary>
    public class BetterObservableCollection<T> : ObservableCollection<T>
    {
        public BetterObservableCollection()
        {
        }

        public BetterObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }
}
