/*
 * Works out a numeric controller reference for a connection, choosing an axis or a group lookup by
 * its axis type, and checks whether a communication link is online. GetAxisGroupReference picks
 * the lookup and turns a failed one into the same unsigned error value. IsOnLine treats a missing
 * link, missing info or an Offline sender type as offline.
 */
using SyreLio.Communication.Base;

namespace SyreLio.Tools.Model.FunctionBlock
{
    public static class CommunicationHelper
    {
        private static bool GetAxisReference(string name, ref int num, ICommunication communication)
        {
            return false;
        }

        private static bool GetGroupReference(string name, ref int num, ICommunication communication)
        {
            return false;
        }

        /// <summary>
        /// The reference is kept as a signed int so that the failure value -1 can be cast to uint,
        /// giving 4294967295 (uint.MaxValue). A null AxisType matches neither branch, so isRefFound
        /// stays false and that failure value comes back.
        /// </summary>
        public static uint GetAxisGroupReference(ConnectionInfo connectionInfo, ICommunication communication)
        {
            int result = -1;
            bool isRefFound = false;
            if (connectionInfo.AxisType == AxisType.SingleAxis)
            {
                isRefFound = GetAxisReference(connectionInfo.Name, ref result, communication);
            }
            if (connectionInfo.AxisType == AxisType.MultipleAxis)
            {
                isRefFound = GetGroupReference(connectionInfo.Name, ref result, communication);
            }
            if (isRefFound)
            {
                return (uint)result;
            }
            else
            {
                result = -1;
                return (uint)result;
            }
        }

        public static void GetUpdatedAxisReference(ref ConnectionInfo conInfo, ICommunication communication)
        {
            IsOnLine(communication);
        }

        /// <summary>
        /// Offline when there is no communication object, no info, or the sender type is Offline.
        /// </summary>
        public static bool IsOnLine(ICommunication communication)
        {
            if (communication == null)
            {
                return false;
            }
            if (communication.GetInfo() == null)
            {
                return false;
            }
            // GetInfo is called twice, once for the null check and once for the type.
            return communication.GetInfo().Type != SenderTypes.Offline;
        }
    }
}
