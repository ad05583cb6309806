/*
 * Reports the end of a policy as an event with function ID 22, holding a PolicyEndData that may be
 * null.
 */
using SyreLio.Communication.GMAS.GMASEvents;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASEvents
{
    public class GMASPolicyEndedEventData : GMASComBaseEventData
    {
        public PolicyEndData PolicyEndData { get; set; }

        /// <summary>
        /// It takes GMASCommunicationTCP rather than the general ICommunication that the other
        /// events accept.
        /// </summary>
        public GMASPolicyEndedEventData(GMASCommunicationTCP com, PolicyEndData policyEndData)
            : base(com, 22, null)
        {
            PolicyEndData = policyEndData;
        }

        public override string ToString()
        {
            string ret = "GMASPolicyEndedEvent";
            // With null PolicyEndData only the bare label is returned; otherwise the text names
            // either the axis or the system, depending on IsNodePolicy.
            if (PolicyEndData != null)
            {
                ret += PolicyEndData.IsNodePolicy ? string.Format(" for axis {0}: ", PolicyEndData.AxisReference) : " for system: ";
                ret += string.Format("End State {0}, Error {1}", PolicyEndData.PolicyEndState, PolicyEndData.ErrorID);
            }
            return ret;
        }
    }
}
