// Stand-in for Prism 4 (Microsoft.Practices.Prism.Events): the event aggregator, its events and
// subscriptions. Publish really delivers to the live subscribers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>Where a subscriber is called.</summary>
    public enum ThreadOption
    {
        /// <summary>On the publisher's thread, before Publish returns.</summary>
        PublisherThread,
        /// <summary>Queued on the WPF dispatcher when an application runs, else as PublisherThread.</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>Hands out one event object per event type.</summary>
    public class EventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Base of every aggregated event.</summary>
    public abstract class EventBase
    {
    }

    /// <summary>Identifies one subscription.</summary>
    public class SubscriptionToken
    {
    }

    /// <summary>Holds a delegate strongly, or only its target weakly so that subscribing does not
    /// keep the subscriber alive.</summary>
    internal class DelegateReference
    {
        private readonly Delegate _strong;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate del, bool keepAlive)
        {
            if (keepAlive || del.Target == null)
            {
                _strong = del;
            }
            else
            {
                _target = new WeakReference(del.Target);
                _method = del.Method;
                _delegateType = del.GetType();
            }
        }

        /// <summary>The delegate, or null once its target has been collected.</summary>
        public Delegate Target
        {
            get
            {
                if (_strong != null) return _strong;
                object target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }

    /// <summary>An event carrying a payload of type TPayload.</summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private class Subscription
        {
            public SubscriptionToken Token;
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, null);
        }

        /// <summary>Unless keepSubscriberReferenceAlive, the action's (and filter's) target is held
        /// weakly: once it is collected the subscription lapses.</summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null) throw new ArgumentNullException("action");
            var subscription = new Subscription
            {
                Token = new SubscriptionToken(),
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        /// <summary>Removes the first subscription whose action equals the subscriber (same method
        /// and target).</summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => Equals(s.Action.Target, subscriber));
                if (index >= 0) _subscriptions.RemoveAt(index);
            }
        }

        /// <summary>Calls every live subscriber whose filter (if any) accepts the payload, each on
        /// the thread its ThreadOption asks for.</summary>
        public virtual void Publish(TPayload payload)
        {
            var calls = new List<Subscription>();
            lock (_subscriptions)
            {
                // Subscriptions whose subscriber has been collected lapse here.
                _subscriptions.RemoveAll(sub => sub.Action.Target == null || (sub.Filter != null && sub.Filter.Target == null));
                calls.AddRange(_subscriptions);
            }

            foreach (var call in calls)
            {
                var action = (Action<TPayload>)call.Action.Target;
                var filter = call.Filter == null ? null : (Predicate<TPayload>)call.Filter.Target;
                if (action == null || (call.Filter != null && (filter == null || !filter(payload)))) continue;

                switch (call.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        UiDispatcher.Run(() => action(payload), true);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }

    /// <summary>Event arguments carrying one value.</summary>
    public class DataEventArgs<TData> : EventArgs
    {
        private readonly TData _value;

        public DataEventArgs(TData value)
        {
            _value = value;
        }

        public TData Value
        {
            get { return _value; }
        }
    }
}
