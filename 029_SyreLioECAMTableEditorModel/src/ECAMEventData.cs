using System;
using System.Collections.Generic;

namespace SyreLio.ECAMTableEditor.Model
{
    /// <summary>
    /// An event between the cam table models and their listeners: what happened and who sent it.
    /// Publish calls every subscriber at once, on the publishing thread, in subscription order.
    /// </summary>
    public class ECAMGlobalEventData
    {
        private static readonly List<Action<ECAMGlobalEventData>> _handlers = new List<Action<ECAMGlobalEventData>>();

        public ECAMGlobalEventData(ECAMGlobalEventTypes eventType, object sender)
        {
            EventType = eventType;
            Sender = sender;
        }

        public ECAMGlobalEventTypes EventType { get; private set; }

        public object Sender { get; private set; }

        public static void Subscribe(Action<ECAMGlobalEventData> handler)
        {
            lock (_handlers)
            {
                // A handler is kept once, so activating a model twice does not double its work.
                if (handler != null && !_handlers.Contains(handler))
                    _handlers.Add(handler);
            }
        }

        public static void Unsubscribe(Action<ECAMGlobalEventData> handler)
        {
            lock (_handlers)
            {
                _handlers.Remove(handler);
            }
        }

        public static void Publish(ECAMGlobalEventTypes eventType, object sender = null)
        {
            Action<ECAMGlobalEventData>[] handlers;
            lock (_handlers)
            {
                // A copy is called, so handlers may subscribe or unsubscribe while being called.
                handlers = _handlers.ToArray();
            }

            var data = new ECAMGlobalEventData(eventType, sender);
            foreach (var handler in handlers)
                handler(data);
        }
    }

    /// <summary>
    /// An event for the editor's user interface, delivered the same way as ECAMGlobalEventData.
    /// </summary>
    public class ECAMGuiEventData
    {
        private static readonly List<Action<ECAMGuiEventData>> _handlers = new List<Action<ECAMGuiEventData>>();

        public ECAMGuiEventData(ECAMGuiEventTypes eventType, object sender)
        {
            EventType = eventType;
            Sender = sender;
        }

        public ECAMGuiEventTypes EventType { get; private set; }

        public object Sender { get; private set; }

        public static void Subscribe(Action<ECAMGuiEventData> handler)
        {
            lock (_handlers)
            {
                if (handler != null && !_handlers.Contains(handler))
                    _handlers.Add(handler);
            }
        }

        public static void Unsubscribe(Action<ECAMGuiEventData> handler)
        {
            lock (_handlers)
            {
                _handlers.Remove(handler);
            }
        }

        public static void Publish(ECAMGuiEventTypes eventType, object sender = null)
        {
            Action<ECAMGuiEventData>[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }

            var data = new ECAMGuiEventData(eventType, sender);
            foreach (var handler in handlers)
                handler(data);
        }
    }
}
