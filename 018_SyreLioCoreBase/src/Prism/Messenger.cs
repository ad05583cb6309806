/*
 * Lazily creates one process-wide Messenger holding a single Prism EventAggregator, so publishers
 * and subscribers that reach it through Instance or GetInstance share the same event objects.
 */
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Core.Base.Prism
{
    /// <summary>
    /// EventAggregator manager.
    /// </summary>
    public class Messenger
    {
        private static Messenger _theMessanger;
        public EventAggregator EventAggregator { get; private set; }

        private Messenger()
        {
            EventAggregator = new EventAggregator();
        }

        public static Messenger Instance { get { return GetInstance(); } }

        public static Messenger GetInstance()
        {
            // Every call takes the lock, even after creation, so two threads calling first at once
            // still get one instance.
            lock (_syncRoot)
            {
                if (_theMessanger == null)
                {
                    _theMessanger = new Messenger();
                }

                return _theMessanger;
            }
        }

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            // Forwards to the shared aggregator, which hands back the same event object for a
            // given TEventType on later calls.
            return EventAggregator.GetEvent<TEventType>();
        }

        private static object _syncRoot = new object();
    }
}
