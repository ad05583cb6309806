/*
 * Describes a CAN-identified entry that is comparable, renders as XML or text, and links to a
 * parent communication.
 */
using System;
using SyreLio.Communication.GMAS;

namespace SyreLio.Communication.Drive
{
    public interface IIPCANBaseInfo : IComparable
    {
        ushort CAN_ID { get; }

        IGMASCommunication ParentCommunication { get; set; }

        string ToXMLString();

        string InfoToString();
    }
}
