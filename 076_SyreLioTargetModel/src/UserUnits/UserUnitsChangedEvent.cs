/*
 * Signals, through the shared Messenger event aggregator, that user units changed for a pair of
 * targets. UserUnitsChangedEvent is the event type. UserUnitsChangedEventData carries the two
 * targets and wraps Subscribe, Unsubscribe and Publish, so callers never fetch the event
 * themselves.
 */
using System;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Base.Prism;

namespace SyreLio.Target.Model.UserUnits
{
    public class UserUnitsChangedEvent : CompositePresentationEvent<UserUnitsChangedEventData>
    {
    }

    public class UserUnitsChangedEventData
    {
        public TargetModel GmasTarget;
        public TargetModel AxisTarget;

        public UserUnitsChangedEventData(TargetModel gmasTarget, TargetModel axisTarget)
        {
            GmasTarget = gmasTarget;
            AxisTarget = axisTarget;
        }

        public static void Subscribe(Action<UserUnitsChangedEventData> subscriber)
        {
            Messenger.Instance.GetEvent<UserUnitsChangedEvent>().Subscribe(subscriber);
        }

        public static void Unsubscribe(Action<UserUnitsChangedEventData> subscriber)
        {
            Messenger.Instance.GetEvent<UserUnitsChangedEvent>().Unsubscribe(subscriber);
        }

        public static void Publish(TargetModel gmasTarget, TargetModel axisTarget)
        {
            // Each call builds a new data object, and both targets pass through unchecked.
            Messenger.Instance.GetEvent<UserUnitsChangedEvent>().Publish(new UserUnitsChangedEventData(gmasTarget, axisTarget));
        }
    }

}
