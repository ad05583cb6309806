/*
 * Raises collection-change notifications on the thread each subscriber belongs to. The event is
 * overridden with its own backing field. OnCollectionChanged walks every subscribed handler. When
 * a handler's target is a DispatcherObject on another thread, it is invoked synchronously through
 * that object's dispatcher at DataBind priority. Any other handler is called directly on the
 * thread that changed the collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    { 
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // BlockReentrancy marks the collection busy while the handlers run.
            using (BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;

                if (eventHandler == null)
                    return;

                var delegates = eventHandler.GetInvocationList();
                

                foreach (NotifyCollectionChangedEventHandler handler in delegates)
                {
                    var dispatcherObject = handler.Target as DispatcherObject;
                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        // Invoke blocks the changing thread until the handler has finished on the
                        // dispatcher thread.
                        dispatcherObject.Dispatcher.Invoke(
                            DispatcherPriority.DataBind,
                            handler, this, e);
                    }
                    else
                        handler(this, e);
                }
            }
        }
    }
}
