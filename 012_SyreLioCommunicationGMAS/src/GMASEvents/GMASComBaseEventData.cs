/*
 * Base class for GMAS events. It casts the generic communication object to IGMASCommunication and
 * uses its connection handle to look up an MMCConnection. From that connection it records the byte
 * order once, at construction.
 */
using SyreLio.Communication.Base;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASComBaseEventData : GMASCommunicationEventData
    {
        /// <summary>
        /// The as-cast yields null for communications that are not GMAS ones, and ConnectionHandle
        /// then falls back to 0.
        /// </summary>
        public IGMASCommunication GMASCommunication { get { return Communication as IGMASCommunication; } }

        public int ConnectionHandle
        {
            get
            {
                if (GMASCommunication != null)
                {
                    return GMASCommunication.ConnectionHandle;
                }
                else
                {
                    return 0;
                }
            }
        }

        public MMCConnection MMCConnection
        {
            get
            {
                // Looked up again from the handle on every access rather than stored.
                return MMCConnection.GetConnection(ConnectionHandle);
            }
        }

        public bool IsBigEndian { get; protected set; }


        public GMASComBaseEventData(ICommunication com, ushort fid, byte[] data)
            : base(com, fid, data)
        {
            // Set once here and not refreshed later; it is false when the lookup returns no
            // connection.
            IsBigEndian = MMCConnection != null && MMCConnection.IsBigEndian;
        }
    }
}
