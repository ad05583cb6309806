using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace SyreLio.Core.Base.Collections
{
    /// <summary>
    /// Observable collection that may be changed from worker threads: its change events are
    /// raised on the thread (the UI thread, as a rule) that created it, waiting for the handlers.
    /// Created where there is no synchronization context, it raises them on the changing thread.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(System.Collections.Generic.IEnumerable<T> collection)
            : base(collection)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            RaiseOnContext(() => base.OnCollectionChanged(e));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            RaiseOnContext(() => base.OnPropertyChanged(e));
        }

        private void RaiseOnContext(System.Action raise)
        {
            if (_context == null || SynchronizationContext.Current == _context)
            {
                raise();
            }
            else
            {
                _context.Send(_ => raise(), null);
            }
        }
    }
}
