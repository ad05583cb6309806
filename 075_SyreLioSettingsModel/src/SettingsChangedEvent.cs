using SyreLio.Core.Base.Prism;
using Microsoft.Practices.Prism.Events;
using SyreLio.Perspectives.Model;
using SyreLio.Core.Base.Collections;
using SyreLio.Settings.Model.Recorder;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Settings.Model.Tuner;
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// Settings Changed Event Model.
    /// </summary>
    public class SettingsChangedEvent : CompositePresentationEvent<SettingsChangedEventData>
    {
    }
    /// <summary>
    /// Settings Changed Event Data.
    /// </summary>
    public class SettingsChangedEventData
    {
        #region Public Methods

        /// <summary>
        /// Subscribes the specified subscriber.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        public static void Subscribe(Action<SettingsChangedEventData> subscriber)
        {
            // Subscribers are held by the shared Messenger event aggregator. That means any
            // handler registered here stays registered until it is passed to Unsubscribe.
            Messenger.Instance.GetEvent<SettingsChangedEvent>().Subscribe(subscriber);
        }

        /// <summary>
        /// Unsubscribes the specified subscriber.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        public static void Unsubscribe(Action<SettingsChangedEventData> subscriber)
        {
            // Unsubscribe must receive the same delegate instance that was passed to Subscribe, or
            // the handler is not removed.
            Messenger.Instance.GetEvent<SettingsChangedEvent>().Unsubscribe(subscriber);
        }

        /// <summary>
        /// Publishes this instance.
        /// </summary>
        public static void Publish()
        {
            // The payload carries no data. A subscriber learns only that something changed, and
            // has to read the current settings itself.
            Messenger.Instance.GetEvent<SettingsChangedEvent>().Publish(new SettingsChangedEventData());
        }

        #endregion Public Methods
    }
}
