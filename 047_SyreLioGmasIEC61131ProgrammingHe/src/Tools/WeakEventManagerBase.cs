using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// A weak event manager, one per TManager type: listeners are added and removed through the
    /// static AddListener and RemoveListener, and neither the sources nor the listeners are kept
    /// alive by it. A derived manager hooks DeliverEvent to its source's event in StartListening
    /// (called for a source's first listener) and unhooks it in StopListening (after its last).
    /// Each listener gets ReceiveWeakEvent(typeof(TManager), sender, e).
    /// </summary>
    public abstract class WeakEventManagerBase<TManager, TEventSource>
        where TManager : WeakEventManagerBase<TManager, TEventSource>, new()
        where TEventSource : class
    {
        private static readonly object sync = new object();
        private static TManager current;

        private readonly ConditionalWeakTable<TEventSource, List<WeakReference>> listeners =
            new ConditionalWeakTable<TEventSource, List<WeakReference>>();

        public static void AddListener(TEventSource source, IWeakEventListener listener)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            CurrentManager.Add(source, listener);
        }

        /// <summary>
        /// Removes one registration of the listener; removing one that is not there does nothing.
        /// </summary>
        public static void RemoveListener(TEventSource source, IWeakEventListener listener)
        {
            if (source == null || listener == null)
            {
                return;
            }

            CurrentManager.Remove(source, listener);
        }

        protected abstract void StartListening(TEventSource source);

        protected abstract void StopListening(TEventSource source);

        /// <summary>
        /// The handler a derived manager hooks to the source's event: passes the event on to the
        /// source's live listeners.
        /// </summary>
        protected void DeliverEvent(object sender, EventArgs args)
        {
            var source = sender as TEventSource;
            if (source == null)
            {
                return;
            }

            var receivers = new List<IWeakEventListener>();
            lock (sync)
            {
                List<WeakReference> list;
                if (!listeners.TryGetValue(source, out list))
                {
                    return;
                }

                foreach (var reference in list)
                {
                    var listener = reference.Target as IWeakEventListener;
                    if (listener != null)
                    {
                        receivers.Add(listener);
                    }
                }

                if (receivers.Count == 0)
                {
                    // Every listener is gone without removing itself: stop listening to the source.
                    listeners.Remove(source);
                    StopListening(source);
                    return;
                }
            }

            foreach (var listener in receivers)
            {
                listener.ReceiveWeakEvent(typeof(TManager), sender, args);
            }
        }

        protected static TManager CurrentManager
        {
            get
            {
                lock (sync)
                {
                    if (current == null)
                    {
                        current = new TManager();
                    }

                    return current;
                }
            }
        }

        private void Add(TEventSource source, IWeakEventListener listener)
        {
            lock (sync)
            {
                List<WeakReference> list;
                if (!listeners.TryGetValue(source, out list))
                {
                    list = new List<WeakReference>();
                    listeners.Add(source, list);
                    StartListening(source);
                }

                list.RemoveAll(reference => !reference.IsAlive);
                list.Add(new WeakReference(listener));
            }
        }

        private void Remove(TEventSource source, IWeakEventListener listener)
        {
            lock (sync)
            {
                List<WeakReference> list;
                if (!listeners.TryGetValue(source, out list))
                {
                    return;
                }

                var index = list.FindIndex(reference => ReferenceEquals(reference.Target, listener));
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }

                list.RemoveAll(reference => !reference.IsAlive);
                if (list.Count == 0)
                {
                    listeners.Remove(source);
                    StopListening(source);
                }
            }
        }
    }
}
