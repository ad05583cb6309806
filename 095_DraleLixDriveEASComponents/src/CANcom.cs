/*
 * Adapts a CAN drive node to the command channel interface. Connect checks the communication info,
 * stores it and its node type, then opens the wrapped CANDriveBase with a 1000 timeout.
 * SendCommand and SendBinary forward to that node. Only GallerexGold and Default node types reach
 * the node for connect, disconnect and text commands, and only GallerexGold for binary sends. The
 * error-reporting send methods wrap SendCommand, the binary read methods throw
 * NotSupportedException, and Dispose calls Disconnect.
 */
using System;
using DraleLix.Drive.EASComponents.DriveCAN;

namespace DraleLix.Drive.EASComponents
{
    using DraleLix.Drive.EASComponents.Properties;

    internal class CANCom : IComType, IDisposable
    {
        /// <summary>
        /// Changed only by the result of Connect and by Disconnect.
        /// </summary>
        private bool _connected;

        public CANCom(CANDriveBase node)
        {
            CANNode = node;
        }

        internal CANDriveBase CANNode { get; set; }

        protected CANNodeType NodeType { get; set; }

        protected IDriveCommunicationInfo ComInfo { get; set; }

        public bool Connected
        {
            get { return _connected; }
            private set { _connected = value; }
        }

        public void Disconnect()
        {
            // For other node types the node is left alone, but Connected is still cleared below.
            if (NodeType==CANNodeType.GallerexGold ||
                NodeType == CANNodeType.Default)
            {
                if (CANNode != null)
                    CANNode.Disconnect();
            }

            Connected = false;
        }

        public bool Connect(IDriveCommunicationInfo comInfo, out IDriveErrorObject errorObj)
        {
            errorObj = null;
            // A second Connect is refused until Disconnect runs.
            if (Connected)
            {
				errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.DeviceAlreadyConnected, "Device already connected");
                return false;
            }

            if (comInfo == null)
            {
				errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.CONNECT_BadCANCommunicationInfo, "CommunicationInfo is null");
                return false;
            }

            if (comInfo.CANNodeInfo == null)
            {
				errorObj = DriveErrorObject.CreateDriveLibraryErrorObject(LibraryErrorCodes.CONNECT_BadCANCommunicationInfo, "CommunicationInfo.CANCommInfo is null");
                return false;
            }

            // ComInfo and NodeType are stored before the node connects, so they stay set after a
            // failed connect, and NodeType then decides routing in the send and disconnect
            // methods.
            ComInfo = comInfo;

            NodeType = comInfo.CANNodeInfo.CANNodeType;

            if (NodeType == CANNodeType.GallerexGold ||
                NodeType == CANNodeType.Default)
            {
                if (CANNode != null)
                {
                    // The third argument is true for every manufacturer except GMAS, so a Kvaser
                    // board passes true and a GMAS board passes false.
                    Connected = CANNode.Connect(1000, out errorObj, (ComInfo.CANNodeInfo.Manufacturer == CANBoardManufacturer.GMAS) == false);
                }
            }

            // For an unrouted node type or a null node this returns false with errorObj still
            // null.
            return Connected;
        }

        public void SendCommand(string command, out string response, int timeout)
        {
            // Response stays null, with no exception, when the node type is not routed or the node
            // is null.
            response = null;

            if (NodeType == CANNodeType.GallerexGold ||
                NodeType == CANNodeType.Default)
            {
                // The timeout is cast to UInt16 unchecked, so values above 65535 wrap; for
                // example, 70000 becomes 4464.
                if (CANNode != null)
                    CANNode.SendCommand(command, out response, (UInt16)timeout);
            }
        }

        public bool SendBinary(Byte[] data, int timeOut, out string response)
        {
            response = null;

            if (data == null)
                return false;

            // Default nodes are excluded here, unlike in SendCommand.
            if (NodeType == CANNodeType.GallerexGold && CANNode != null)
                return CANNode.SendData(data, out response, (UInt16)timeOut);

            return false;
        }

        public bool ReadBinary(string command, UInt32 SizeToRead, int TimeOut, out byte[] Data)
		{
            throw new NotSupportedException();
        }

		public ErrorType ReadBinary(string command, IHeaderAnalyzer headerAnalyzer, bool returnAlsoHeader, int timeOut, out byte[] data)
		{
            throw new NotSupportedException();
        }

		public bool ReadBinaryAllOrPartial(string command, UInt32 sizeToRead, int timeOut, out byte[] data)
		{
            throw new NotSupportedException();
        }

        public bool ReadBinaryBH(string command, UInt32 sizeHeadersToRead, int timeOut, out byte[] data)
		{
            throw new NotSupportedException();
        }

        public bool SendCommandAnalyzeError(string command, out string response, out IDriveErrorObject errorObj, int timeout)
        {
            // The out parameter must be assigned before the try, and SendCommand immediately
            // resets it to null.
            response = String.Empty;
            try
            {
                SendCommand(command, out response,timeout);
            }
            catch (DDLException e)
            {
                errorObj = new DriveErrorObject(e);
                return false;
            }
            catch (Exception e)
            {
                errorObj = new DriveErrorObject
                               {
                                   ErrorCode = DriveErrorCodes.NotDigitsErr,
                                   LibraryErrorCode = (int)LibraryErrorCodes.CommandReceive,
                                   LibraryErrorDescription = e.Message
                               };
                return false;
            }
            errorObj = null;
            return true;
        }

        public bool SendCommandCheckErr(string cmd, out string response, out string error, int timeout)
        {
            error = null;
            IDriveErrorObject errorObj;
            if (SendCommandAnalyzeError(cmd, out response, out errorObj, timeout) == false)
            {
                // On failure SendCommandAnalyzeError creates a DriveErrorObject in both catch
                // branches, so error receives its description whenever this returns false.
                if (errorObj is DriveErrorObject)
                {
                    error = (errorObj as DriveErrorObject).GetRelevantDescription();
                }
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            this.Disconnect();
        }
    }
}
