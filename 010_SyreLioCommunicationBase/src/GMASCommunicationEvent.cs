/*
 * Wraps a communication source, a function ID and a byte payload into a Prism event, and routes
 * subscribing and publishing through the shared Messenger.Instance event aggregator. Publishers
 * build a GMASCommunicationEventData, whose constructor copies the payload through SetData, and
 * subscribers receive that same object.
 */
namespace SyreLio.Communication.Base
{
    using System;
    using Microsoft.Practices.Prism.Events;

    public class GMASCommunicationEvent : CompositePresentationEvent<GMASCommunicationEventData>
    {
    }

    public class GMASCommunicationEventData
    {
        public GMASCommunicationEventData(ICommunication com, ushort fid, byte[] data)
        {
            this.Communication = com;
            this.FunctionID = fid;
            SetData(data);
        }

        public ICommunication Communication { get; protected set; }

        public ushort FunctionID { get; protected set; }

        public byte[] Data { get; protected set; }

        /// <summary>
        /// A null or empty array leaves Data null and skips ParseData; otherwise Data gets its own
        /// copy, so later changes to the caller's array do not reach subscribers, and ParseData
        /// runs on that copy.
        /// </summary>
        public void SetData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                this.Data = null;
                return;
            }

            int length = data.Length;
            this.Data = new byte[length];
            Buffer.BlockCopy(data, 0, this.Data, 0, length);
            this.ParseData();
        }

        /// <summary>
        /// Empty hook for subclasses to decode Data; it runs from SetData, including during base
        /// construction, before a derived constructor's body has run.
        /// </summary>
        protected virtual void ParseData()
        {
        }

#region Static
        public static void Subscribe(Action<GMASCommunicationEventData> subscriber)
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<GMASCommunicationEvent>().Subscribe(subscriber);
        }

        public static void Unsubscribe(Action<GMASCommunicationEventData> subscriber)
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<GMASCommunicationEvent>().Unsubscribe(subscriber);
        }

        public static void Publish(GMASCommunicationEventData payload)
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<GMASCommunicationEvent>().Publish(payload);
        }

        public static void Publish(ICommunication com, ushort fid, byte[] data)
        {
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<GMASCommunicationEvent>().Publish(new GMASCommunicationEventData(com, fid, data));
        }
#endregion Static
    }
}
