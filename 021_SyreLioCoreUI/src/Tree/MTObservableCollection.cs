/*
 * Delivers collection change notifications to each subscriber on that subscriber's own thread.
 * OnCollectionChanged and Reset both feed RaiseCollectionChanged, which walks the handler list one
 * handler at a time. A handler owned by a WPF dispatcher object on another thread is queued
 * asynchronously through that dispatcher; every other handler runs inline. The
 * CollectionChangedEventDisabled flag silences OnCollectionChanged but not Reset.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Threading;
using Common.Logging;

namespace SyreLio.Core.UI.Tree
{
    public class MTObservableCollection<T> : BetterObservableCollectionUI<T>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MTObservableCollection<T>));

        public bool CollectionChangedEventDisabled { get; set; }
        public override event NotifyCollectionChangedEventHandler CollectionChanged;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // Changes made while the flag is set are dropped, not queued. Reset ignores the flag,
            // so it can bring views back in step after the flag is cleared.
            if (this.CollectionChangedEventDisabled)
            {
                return;
            }
            this.RaiseCollectionChanged(args);
        }

        public void Reset()
        {
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises a CollectionChanged event in a safe manner.
        /// </summary>
        /// <param name="args"></param>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                // Each handler is checked separately, so one collection can serve subscribers that
                // live on different threads.
                foreach (NotifyCollectionChangedEventHandler handler
                    in CollectionChanged.GetInvocationList())
                {
                    Action action = null;

                    // Handlers whose target is not a DispatcherObject fall through to the direct
                    // call below and run on the raising thread. This includes static handlers,
                    // whose Target is null.
                    DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                    if (dispatcherObject != null)
                    {
                        Dispatcher dispatcher = dispatcherObject.Dispatcher;
                        if (dispatcher != null && !dispatcher.CheckAccess())
                        {
                            if (action == null)
                            {
                                action = () =>
                                {
                                    try
                                    {
                                        // The queued call passes a new Reset notification, not the
                                        // original args. A subscriber on another thread therefore
                                        // reloads the whole collection instead of applying a
                                        // single add or remove. Because the call runs later, the
                                        // collection may have changed again by then.
                                        handler(this, new NotifyCollectionChangedEventArgs(
                                            NotifyCollectionChangedAction.Reset));
                                    }
                                    catch (Exception e)
                                    {

                                        // Exceptions are only logged here because the call runs
                                        // later on the dispatcher thread, where the raiser cannot
                                        // see them. Exceptions from inline handlers further down
                                        // propagate to the caller.
                                        log.Error(String.Format("NotifyCollectionChanged Failed: {0}", e.Message));

                                    }
                                };
                            }
                            // BeginInvoke returns at once. The continue that follows skips the
                            // inline call, so the handler does not run twice.
                            dispatcher.BeginInvoke(
                                action,
                                DispatcherPriority.DataBind);
                            continue;
                        }
                    }

                    handler(this, args);
                }
            }
        }
    }
}
