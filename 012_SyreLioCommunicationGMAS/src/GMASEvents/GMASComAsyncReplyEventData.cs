/*
 * Wraps an asynchronous CAN reply into a communication event. It keeps the reply as received and
 * also a copy built with the connection's endianness flag. The event type, error ID and readable
 * name are all read from that second copy. The base constructor runs first and sets IsBigEndian,
 * so the flag is ready before the copy is built. The reply's data array is passed to the base as
 * the event payload, with function ID 0.
 */
using System;
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASComAsyncReplyEventData : GMASComBaseEventData
    {
        /// <summary>
        /// EventReplyRaw holds the reply as it arrived; EventReplySwapped, the next property, is
        /// built with IsBigEndian, and every derived property below reads that one.
        /// </summary>
        public MMC_CAN_REPLY_DATA_OUT EventReplyRaw { get; protected set; }
        public MMC_CAN_REPLY_DATA_OUT EventReplySwapped { get; protected set; }

        public eASYNC_EVENT EventReplyType
        {
            get
            {
                // A byte that matches no enum member makes this return 0 instead of an undefined
                // enum value; EventReplyName then shows "undefined" unless 0 matches a listed
                // case.
                if (!typeof(eASYNC_EVENT).IsEnumDefined((int)EventReplySwapped.btEventType))
                {
                    return 0;
                }
                return (eASYNC_EVENT)EventReplySwapped.btEventType;
            }
        }

        public Int16 EventReplyErrorID
        {
            get
            {
                // Taken from the swapped copy, so on a big-endian connection it can differ from
                // EventReplyRaw.usErrorID.
                return EventReplySwapped.usErrorID;
            }
        }

        public string EventReplyName
        {
            get
            {
                // Gives a readable label for the type from EventReplyType; any type not listed
                // here falls to "undefined", and so does the 0 fallback unless 0 is a listed
                // member.
                switch (EventReplyType)
                {
                    case eASYNC_EVENT.ASYNC_EVENT_SDO_DOWNLOAD:
                        return "SDO download";
                    case eASYNC_EVENT.ASYNC_EVENT_SDO_UPLOAD:
                        return "SDO upload";
                    case eASYNC_EVENT.ASYNC_EVENT_SET_MOTION_MODE:
                        return "change motion mode";
                    case eASYNC_EVENT.ASYNC_EVENT_INTERP_CMD_GET_T:
                        return "inerp cmd getT";
                    case eASYNC_EVENT.ASYNC_EVENT_READ_DI_GROUP:
                        return "read DI group";
                    case eASYNC_EVENT.ASYNC_EVENT_WRITE_DO_GROUP:
                        return "write DO group";
                    case eASYNC_EVENT.ASYNC_EVENT_CONFIG_REG_PARAM_EVENT_PDO3:
                        return "config reg param event PDO3";
                    case eASYNC_EVENT.ASYNC_EVENT_CONFIG_REG_PARAM_EVENT_PDO4:
                        return "config reg param event PDO4";
                    case eASYNC_EVENT.ASYNC_EVENT_CONFIG_USER_PARAM_EVENT_PDO3:
                        return "config user param event PDO3";
                    case eASYNC_EVENT.ASYNC_EVENT_CONFIG_USER_PARAM_EVENT_PDO4:
                        return "config user param event PDO4";
                    case eASYNC_EVENT.ASYNC_EVENT_CANCEL_PARAM_EVENT_PDO3:
                        return "cancel param event PDO3";
                    case eASYNC_EVENT.ASYNC_EVENT_CANCEL_PARAM_EVENT_PDO4:
                        return "cancel param event  PDO4";
                    case eASYNC_EVENT.ASYNC_EVENT_RESET:
                        return "reset";
                    case eASYNC_EVENT.ASYNC_EVENT_INTERP_CMD_SET:
                        return "interp cmd set";
                    case eASYNC_EVENT.ASYNC_EVENT_SEND_RAW_DATA:
                        return "send raw data";
                    case eASYNC_EVENT.ASYNC_EVENT_EXECUTE_LABEL:
                        return "execute label";
                    case eASYNC_EVENT.ASYNC_EVENT_CONFIG_PDO_COMM_PARAM:
                        return "config PDO comm param";
                    case eASYNC_EVENT.ASYNC_EVENT_CONFIG_VIRTUAL_ENC:
                        return "config virtual ENC";
                    case eASYNC_EVENT.ASYNC_EVENT_BULK_UPLOAD:
                        return "bulk upload";
                    case eASYNC_EVENT.ASYNC_EVENT_SDO_DOWNLOAD_MOTION_PROCESS:
                        return "SDO download motion process";
                    case eASYNC_EVENT.ASYNC_EVENT_SDO_UPLOAD_MOTION_PROCESS:
                        return "SDO upload motion process";
                    default:
                        return "undefined";
                }
            }
        }

        /// <summary>
        /// IsBigEndian is false when no MMCConnection is found for the handle, and then the second
        /// copy is built with false.
        /// </summary>
        public GMASComAsyncReplyEventData(ICommunication com, MMC_CAN_REPLY_DATA_OUT reply)
            : base(com, 0 /* not defined in MMC documentation as of now (07/2015), but 0 is documented with indication event */, reply.data)
        {
            EventReplyRaw = new MMC_CAN_REPLY_DATA_OUT(reply);
            EventReplySwapped = new MMC_CAN_REPLY_DATA_OUT(reply, IsBigEndian);
        }

        public override string ToString()
        {
            // Describes the event with its label and a field dump of the swapped reply, not the
            // raw one.
            return string.Format("GMASComAsyncReplyEvent \"{0}\". Event Reply Data: {1}", EventReplyName, StructHelper.GetStructInfo(EventReplySwapped));
        }
    }
}
