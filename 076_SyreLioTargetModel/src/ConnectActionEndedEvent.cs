using System;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Base.Prism;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Published when a connect action on a target has ended, whether it connected or not.
    /// </summary>
    public class ConnectActionEndedEvent : CompositePresentationEvent<ConnectActionEndedEventData>
    {
    }

    /// <summary>
    /// Payload naming the target the connect action was run on; subscribers read its Connected
    /// state.
    /// </summary>
    public class ConnectActionEndedEventData
    {
        public TargetModel Target { get; set; }

        public ConnectActionEndedEventData(TargetModel target)
        {
            Target = target;
        }

        /// <summary>
        /// These static helpers use the shared Messenger instance, so callers need no reference to
        /// the event aggregator.
        /// </summary>
        public static void Subscribe(Action<ConnectActionEndedEventData> subscriber)
        {
            Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Subscribe(subscriber);
        }

        public static void Unsubscribe(Action<ConnectActionEndedEventData> subscriber)
        {
            Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Unsubscribe(subscriber);
        }

        public static void Publish(TargetModel target)
        {
            Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Publish(new ConnectActionEndedEventData(target));
        }
    }
}
