/*
 * Turns a global asynchronous reply into a communication event with function ID 19 and no byte
 * payload. Like the per-node reply event, it keeps the reply as received plus a copy built with
 * the connection's IsBigEndian flag, and it reads the type, error and name from that copy. The
 * base constructor sets IsBigEndian before this constructor builds the copy.
 */
using System;
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASComGlobalAsyncReplyEventData : GMASComBaseEventData
    {
        public MMC_GLOBAL_ASYNC_REPLY_DATA_OUT EventReplyRaw { get; protected set; }
        public MMC_GLOBAL_ASYNC_REPLY_DATA_OUT EventReplySwapped { get; protected set; }

        public eGLOBAL_ASYNC_EVENT EventReplyType
        {
            get
            {
                // Bytes that match no member of eGLOBAL_ASYNC_EVENT become 0; EventReplyName
                // reports that as "UNDEFINED" unless 0 matches a listed case.
                if (!typeof(eGLOBAL_ASYNC_EVENT).IsEnumDefined((int)EventReplySwapped.btEventType))
                {
                    return 0;
                }
                return (eGLOBAL_ASYNC_EVENT)EventReplySwapped.btEventType;
            }
        }

        public Int16 EventReplyError
        {
            get
            {
                // Read from the swapped copy, so it can differ from the raw reply on a big-endian
                // connection.
                return EventReplySwapped.usErrorid;
            }
        }

        public string EventReplyName
        {
            get
            {
                // Only heartbeat, sync, sync-state change and system reset get labels; every other
                // type prints "UNDEFINED".
                switch (EventReplyType)
                {
                    case eGLOBAL_ASYNC_EVENT.GLOBAL_ASYNC_EVENT_SEND_HEARTBEAT:
                        return "HEARTBEAT";
                    case eGLOBAL_ASYNC_EVENT.GLOBAL_ASYNC_EVENT_SEND_SYNC_MESSAGE:
                        return "SYNC";
                    case eGLOBAL_ASYNC_EVENT.GLOBAL_ASYNC_EVENT_CHANGE_SYNC_STATE:
                        return "GMAS INIT";
                    case eGLOBAL_ASYNC_EVENT.GLOBAL_ASYNC_EVENT_SYSTEM_RESET:
                        return "SYS RESET";
                    default:
                        return "UNDEFINED";
                }
            }
        }

        /// <summary>
        /// Data is null here, so the reply exists only in the two struct properties, not in the
        /// base payload.
        /// </summary>
        public GMASComGlobalAsyncReplyEventData(ICommunication com, MMC_GLOBAL_ASYNC_REPLY_DATA_OUT reply)
            : base(com, 19, null)
        {
            EventReplyRaw = new MMC_GLOBAL_ASYNC_REPLY_DATA_OUT(reply);
            EventReplySwapped = new MMC_GLOBAL_ASYNC_REPLY_DATA_OUT(reply, IsBigEndian);
        }

        public override string ToString()
        {
            // The text combines the label with a field dump of the swapped struct.
            return string.Format("GMASComAsyncReplyEvent \"{0}\". Event Reply Data: {1}", EventReplyName, StructHelper.GetStructInfo(EventReplySwapped));
        }
    }
}
