using System;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Workspace.Model
{
    /// <summary>
    /// Prism event raised when the user presses the emergency stop, before the controllers and
    /// drives are stopped, so running experiments can end themselves.
    /// </summary>
    public class EmergencyStopEvent : CompositePresentationEvent<EmergencyStopEventData>
    {
    }

    public class EmergencyStopEventData
    {
        public EmergencyStopEventData()
        {
            Time = DateTime.Now;
        }

        /// <summary>
        /// When the stop was pressed.
        /// </summary>
        public DateTime Time { get; private set; }

        #region Static
        /// <summary>
        /// Prism holds subscribers weakly by default, so the caller must keep its delegate alive.
        /// </summary>
        public static void Subscribe(Action<EmergencyStopEventData> subscriber)
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<EmergencyStopEvent>().Subscribe(subscriber);
        }

        public static void Unsubscribe(Action<EmergencyStopEventData> subscriber)
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<EmergencyStopEvent>().Unsubscribe(subscriber);
        }

        public static void Publish()
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<EmergencyStopEvent>().Publish(new EmergencyStopEventData());
        }
        #endregion Static
    }
}
