using System;

namespace SyreLio.Core.Messages
{
    /// <summary>
    /// The kind of a message, read by consumers to pick the messages they handle.
    /// </summary>
    public enum MessageType
    {
        Information,
        Warning,
        Error,
        Compiling,
        DebuggerInfo,
        DebuggerMachineStatus,
        DebuggerVariableManage,
        TargetVariableWatch,
        RemoveDebuggerBreakPoints,
        DownloaderStart,
        DownloaderEnd,
        DownloaderFileStart,
        DownloaderFileEnd
    }

    /// <summary>
    /// Receives messages from a producer.
    /// </summary>
    public delegate void MessageHandler(BaseMessage message);

    /// <summary>
    /// A message for the output panes: a kind, a name and a printable text, which ToString gives.
    /// </summary>
    public abstract class BaseMessage
    {
        protected BaseMessage(MessageType messageType)
            : this(messageType, null, string.Empty)
        {
        }

        protected BaseMessage(MessageType messageType, object sender, string name)
        {
            MessageType = messageType;
            Sender = sender;
            Name = name ?? string.Empty;
            Time = DateTime.Now;
        }

        public MessageType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the name of the message; the output panes treat an empty name as "clear".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the object that sent the message.
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// Gets the creation time.
        /// </summary>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Gets the text shown for the message; by default its name.
        /// </summary>
        public virtual string PrintMessage()
        {
            return Name;
        }

        public override string ToString()
        {
            return PrintMessage();
        }
    }
}
