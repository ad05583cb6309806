/*
 * Event data that carries only the CommunicationEventType given at construction; subclasses may
 * reset it through the protected setter.
 */
namespace SyreLio.Communication.Base
{
    using System;

    public class CommunicationEventArgs : EventArgs
    {
        public CommunicationEventType CommunicationEventType { get; protected set; }

        public CommunicationEventArgs(CommunicationEventType type)
        {
            this.CommunicationEventType = type;
        }
    }
}
