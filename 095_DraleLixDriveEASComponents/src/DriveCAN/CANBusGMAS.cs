/*
 * Connects drive nodes to a CAN bus through an MMCLib controller connection. Each drive added gets
 * an MMCSingleAxis keyed by its axis name and created with the current connection handle, and the
 * axis's DriveID becomes the node's CAN ID. Connect opens an RPC connection, or reuses one that is
 * still online, and stores its handle, which every axis and the Disconnect call share.
 * VirtualTransmit sends a raw frame through the axis whose DriveID matches the frame, then decodes
 * the reply in ReceiveProcessing into per-node frame slots and signals waiters. VirtualReceive
 * later copies the data from those slots back into a caller's frame.
 */
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;

using System.Collections.Generic;
using System.Net;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    public class CANBusGMAS : CANBus
    {
        #region Fields
        /// <summary>
        /// Decides whether Disconnect closes the handle at all; both constructors default it to
        /// true.
        /// </summary>
        private bool autoDisConnect;
        /// <summary>
        /// Zero means no connection is known. It is set by the second constructor or by a
        /// successful Connect, and Connect resets it to 0 when it fails.
        /// </summary>
        private int handel = 0;

        private IPAddress CANBoardIP { get; set; }
        private IPAddress CANBoardIPHost { get; set; }

        /// <summary>
        /// Maps axis name to axis object; frame node IDs are resolved by scanning the DriveID
        /// values of these entries.
        /// </summary>
        Dictionary<string, MMCSingleAxis> Nodes = new Dictionary<string, MMCSingleAxis>();

        #endregion

        #region Constructors
        /// <summary>
        /// The handle stays 0, so the first Connect always opens a new RPC connection.
        /// </summary>
        public CANBusGMAS(ICANNodeInfo canBusInfo, bool autoDisConnect = true)
        {
            CANBoardIP = canBusInfo.CANBoardIP;
            CANBoardIPHost = canBusInfo.CANBoardIPHost;
            this.autoDisConnect = autoDisConnect;
        }

        /// <summary>
        /// Starts from a handle the caller already holds; Connect returns true without reconnecting
        /// while that handle reports online.
        /// </summary>
        public CANBusGMAS(int gmasHandel, IPAddress gmasIP, IPAddress gmasHostIP, bool autoDisConnect = true)
        {
            handel = gmasHandel;
            CANBoardIP = gmasIP;
            CANBoardIPHost = gmasHostIP;
            this.autoDisConnect = autoDisConnect;
        }
        #endregion

        #region Methods

        /// <summary>
        /// A repeated axis name replaces the old axis object with a new one bound to the current
        /// handle. CANnodeID is written before base.AddDevice runs.
        /// </summary>
        public override void AddDevice(CANDriveBase canNode)
        {
            if (Nodes.ContainsKey(canNode.AxisName))
            {
                Nodes.Remove(canNode.AxisName);
            }

            MMCSingleAxis mmcNode = new MMCSingleAxis(canNode.AxisName, handel);
            Nodes.Add(canNode.AxisName, mmcNode);
            canNode.CANnodeID = mmcNode.DriveID;

            base.AddDevice(canNode);
        }

        /// <summary>
        /// The base is unregistered first; an axis name not in the map is ignored.
        /// </summary>
        public override void RemoveDevice(CANDriveBase canNode)
        {
            base.RemoveDevice(canNode);
            if (Nodes.ContainsKey(canNode.AxisName))
            {
                Nodes.Remove(canNode.AxisName);
            }
        }

        /// <summary>
        /// Returns 1 for an axis name that was never added.
        /// </summary>
        public ushort GetDeviceId(string axisName)
        {
            if (Nodes.ContainsKey(axisName)) return Nodes[axisName].DriveID;
            return 1;
        }

        /// <summary>
        /// Succeeds only if the base connects first; an existing online handle short-circuits the
        /// RPC call, and the error stays whatever base.Connect set.
        /// </summary>
        public override bool Connect(int timeout, out IDriveErrorObject error)
        {
            //connect the base first.
            if (!base.Connect(timeout, out error)) return false;

            //didn't we already open a connection with the required parameters?
            if (handel != 0)
            {
                if (MMCConnection.IsOnline(handel))
                    return true;
            }

            //_handel id out parameter.
            int handleOut = 0;

            // Uses the fixed port 5001; a return of 0 means success and fills handleOut.
            int retVal = MMCConnection.ConnectRPC(CANBoardIP, CANBoardIPHost, 5001, out handleOut);
            if (retVal == 0)
            {
                //store the handel.
                handel = handleOut;

                error = null;

                return true;
            }
            else
            {
                //creating the error, should accure once.
                handel = 0;
                string errorTxt = string.Empty;
                // Codes -1 to -4 get their own messages, and any other nonzero code gets the same
                // message as -4.
                switch (retVal)
                {
                    case -1:
                        errorTxt = LibraryErrorDescriptions.MaestroSocketConnectionError;
                        break;
                    case -2:
                        errorTxt = LibraryErrorDescriptions.CouldntFreePortMaestro;
                        break;
                    case -3:
                        errorTxt = LibraryErrorDescriptions.CouldntBindSocketMaestro;
                        break;
                    case -4:
                        errorTxt = LibraryErrorDescriptions.CouldntConnectMaestro;
                        break;
                    default:
                        errorTxt = LibraryErrorDescriptions.CouldntConnectMaestro;
                        break;
                }

                error = DriveErrorObject.CreateDriveLibraryErrorObject((int)DRIVE_ERROR_CODE.CANBus, errorTxt);
            }
            return false;
        }

        /// <summary>
        /// Any exception from closing is swallowed. The handle is not cleared, so a later Connect
        /// first checks IsOnline on the old value.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (autoDisConnect)
                    MMCConnection.CloseConnection(handel);
            }
            catch { }
        }

        /// <summary>
        /// Returns false with an empty errorText when no axis has the frame's node ID or when
        /// sending or decoding throws; errorText is never filled.
        /// </summary>
        public override bool VirtualTransmit(CANFrame cObj, out string errorText)
        {
            errorText = string.Empty;
            MMCSingleAxis node = GetMMCNodeFromId(cObj.NodeID);
            if (node == null) return false;

            try
            {
                SendReceiveCANRawData args;
                node.SendAndReceiveCANRawData(cObj.CobID, (byte)cObj.Length,
                    cObj.FrameData, out args);

                // The reply is decoded with the COB-ID of the sent frame, so its node ID and
                // function code come from the request.
                ReceiveProcessing(cObj.CobID, args.Data, args.DataLength);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Never waits on the bus: it returns whatever ReceiveProcessing last stored for the node,
        /// and false only for a null frame.
        /// </summary>
        public override bool VirtualReceive(ref CANFrame cObj, int timeout)
        {

            if (cObj == null)
                return false;
            CANNodeData nodeData = this[cObj.NodeID];
            CopyCANObjectData(cObj, nodeData);

            return true;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Splits an 11-bit COB-ID: mask 0x780 keeps the function-code bits and 0x7F the node ID,
        /// so 0x581 gives 0x580 and node 1. Function codes without a case are dropped.
        /// </summary>
        private void ReceiveProcessing(int cobID, byte[] data, int dataLength)
        {
            var functionCode = (CANFunctionCode)(cobID & 0x780);
            ushort nodeID = (ushort)(cobID & 0x7F);

            CANNodeData nodeData = this[nodeID];

            switch (functionCode)
            {
                // Stored as the emergency frame; unlike the cases below, no wait event is set.
                case CANFunctionCode.SYNC: // EMCY
                    nodeData.CANFrameEMCY.InitializeFrame(functionCode, nodeID, data, (ushort)dataLength);
                    FireReceiveFrame(nodeData.CANFrameEMCY);
                    break;
                case CANFunctionCode.PDO1_rx:
                    nodeData.CANFramePDO1.InitializeFrame(functionCode, nodeID, data, (ushort)dataLength);
                    // The event is set only after the frame holds the new data, so a woken waiter
                    // reads the fresh bytes.
                    nodeData.EventPDO1.Set();
                    FireReceiveFrame(nodeData.CANFramePDO1);
                    break;
                case CANFunctionCode.PDO2_rx:
                    nodeData.CANFramePDO2.InitializeFrame(functionCode, nodeID, data, (ushort)dataLength);
                    nodeData.EventPDO2.Set();
                    FireReceiveFrame(nodeData.CANFramePDO2);
                    break;
                case CANFunctionCode.PDO3_rx:
                    nodeData.CANFramePDO3.InitializeFrame(functionCode, nodeID, data, (ushort)dataLength);
                    nodeData.EventPDO3.Set();
                    FireReceiveFrame(nodeData.CANFramePDO3);
                    break;
                case CANFunctionCode.PDO4_rx:
                    nodeData.CANFramePDO4.InitializeFrame(functionCode, nodeID, data, (ushort)dataLength);
                    nodeData.EventPDO4.Set();
                    FireReceiveFrame(nodeData.CANFramePDO4);
                    break;
                case CANFunctionCode.SDO_rx:
                    nodeData.CANFrameSDO.InitializeFrame(functionCode, nodeID, data, (ushort)dataLength);
                    nodeData.EventSDO.Set();
                    FireReceiveFrame(nodeData.CANFrameSDO);
                    break;
            }
        }

        /// <summary>
        /// Maps a request's tx function code to the matching rx slot, for example SDO_tx to the SDO
        /// frame. Other codes leave cObj unchanged.
        /// </summary>
        private static void CopyCANObjectData(CANFrame cObj, CANNodeData nodeData)
        {
            switch (cObj.FunctionCode)
            {
                case CANFunctionCode.SDO_tx:
                    cObj.SetData(nodeData.CANFrameSDO.FrameData);
                    break;
                case CANFunctionCode.PDO1_tx:
                    cObj.SetData(nodeData.CANFramePDO1.FrameData);
                    break;
                case CANFunctionCode.PDO2_tx:
                    cObj.SetData(nodeData.CANFramePDO2.FrameData);
                    break;
                case CANFunctionCode.PDO3_tx:
                    cObj.SetData(nodeData.CANFramePDO3.FrameData);
                    break;
                case CANFunctionCode.PDO4_tx:
                    cObj.SetData(nodeData.CANFramePDO4.FrameData);
                    break;
            }
        }

        /// <summary>
        /// Linear scan that returns the first axis with a matching DriveID, or null.
        /// </summary>
        private MMCSingleAxis GetMMCNodeFromId(ushort id)
        {
            foreach (MMCSingleAxis node in Nodes.Values)
            {
                if (node.DriveID == id)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Produces "GMAS", then the board address, "|", and the host address.
        /// </summary>
        public override string GetBusKey()
        {
            return string.Format("GMAS{0}|{1}", this.CANBoardIP, this.CANBoardIPHost);
        }

        /// <summary>
        /// Builds the same string as the instance method for node info with the same addresses, so
        /// a bus can be matched to node info without creating one.
        /// </summary>
        public static string GetBusKey(ICANNodeInfo node)
        {
            return string.Format("GMAS{0}|{1}", node.CANBoardIP, node.CANBoardIPHost);
        }

        #endregion
    }
}
