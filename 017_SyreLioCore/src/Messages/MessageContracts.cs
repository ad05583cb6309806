using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Core.Messages
{
    /// <summary>
    /// Application-wide event carrying messages to every subscriber of the messenger.
    /// </summary>
    public class BaseMessageNotification : CompositePresentationEvent<BaseMessage>
    {
    }

    /// <summary>
    /// Something that sends messages.
    /// </summary>
    public interface IMessageProducer
    {
        event MessageHandler NewMessage;
    }

    /// <summary>
    /// Something that receives messages, optionally only the kinds its filter accepts.
    /// </summary>
    public interface IMessageConsumer
    {
        MessageFilter MessageFilter { get; set; }

        void ReceiveMessage(BaseMessage message);
    }

    /// <summary>
    /// The message kinds a consumer wants; an empty filter accepts every kind.
    /// </summary>
    public class MessageFilter
    {
        private readonly HashSet<MessageType> types;

        public MessageFilter(params MessageType[] types)
        {
            this.types = new HashSet<MessageType>(types ?? new MessageType[0]);
        }

        public bool Accept(MessageType type)
        {
            return types.Count == 0 || types.Contains(type);
        }
    }
}
