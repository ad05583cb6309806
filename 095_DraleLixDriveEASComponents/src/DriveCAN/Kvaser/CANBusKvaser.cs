/*
 * Runs a CAN channel through the reflection-based Kvaser wrapper, taking the bus number and baud
 * rate from a node's info. Connect opens two channels on the same bus and calls the base connect,
 * then starts a background read thread. That thread splits each frame's identifier into a function
 * code and a node id, stores the data in that node's frame slot, signals the node's wait event and
 * raises the receive event. VirtualTransmit clears the matching wait event and writes under
 * LockTx. VirtualReceive blocks on that event, then copies the stored data. Disconnect stops the
 * thread through the shared event and closes both handles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents.DriveCAN.Kvaser
{
    /// <summary>
    /// Implemantation for Kvaser bus.
    /// </summary>
    internal class CANBusKvaser : CANBus
    {
        /// <summary>
        /// Threads.
        /// </summary>        
        private Thread _readCANMessageThread;
        //Event for exit from Read thread
        private EventWaitHandle _eventCANMessageThreadExit;

        /// <summary>
        /// Channel handles returned by canOpenChannel. Writes go through HandleRx. The read thread
        /// reads from HandleTx, the channel opened with acceptance code and mask 128.
        /// </summary>
        private int _handleRx;
        private int _handleTx;
        private uint _busID;

        /// <summary>
        /// Predefined dictonary of frequencies and the supported baud rates of CANBus-Kvaser Controller(in Kbps).
        /// </summary>        
        protected static readonly Dictionary<uint, int> Freq = new Dictionary<uint, int>
            {
                { 10, CANBusKvaserAssemblyResolver.canBITRATE_10K },
                { 20, CANBusKvaserAssemblyResolver.canBITRATE_83K },
                { 50, CANBusKvaserAssemblyResolver.canBITRATE_50K },
                { 100, CANBusKvaserAssemblyResolver.canBITRATE_100K },
                { 125, CANBusKvaserAssemblyResolver.canBITRATE_125K },
                { 250, CANBusKvaserAssemblyResolver.canBITRATE_250K },
                { 500, CANBusKvaserAssemblyResolver.canBITRATE_500K },
                { 800, 800 },
                { 1000, CANBusKvaserAssemblyResolver.canBITRATE_1M },
            };

        /// <summary>
        /// Check if the value is supported by Kvaser. If it is equal to one
        /// of the baudRate's keys returns corresponding value, otherwise
        /// returns canBITRATE_500K.
        /// </summary>
        /// <param name="baudRate"></param>
        /// <returns></returns>
        public static int GetBaudRateIndex(uint baudRate)
        {
            // Keys are kilobits per second: 250 returns canBITRATE_250K, while an unlisted rate
            // such as 300 falls back to the 500K constant. Key 20 yields the 83K constant and key
            // 800 yields the plain number 800; InitChanel handles both as special cases.
            if (Freq.ContainsKey(baudRate))
            {
                return Freq[baudRate];
            }

            return CANBusKvaserAssemblyResolver.canBITRATE_500K;
        }

        public int HandleRx
        {
            get { return _handleRx; }
            set { _handleRx = value; }
        }

        public int HandleTx
        {
            get { return _handleTx; }
            set { _handleTx = value; }
        }

        public uint BusID
        {
            get { return _busID; }
            set { _busID = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="canBusInfo">Can bus info struct</param>
        public CANBusKvaser(ICANNodeInfo canBusInfo)
        {
            // The baud rate text must be a plain unsigned number: "250" parses to 250, null throws
            // ArgumentNullException and "250K" throws FormatException. Nodes built with the IP
            // constructor carry null here.
            BusID = canBusInfo.CANBusID;
            BaudRate = uint.Parse(canBusInfo.CANBoardBaudRate);
        }

        /// <summary>
        /// Initialize all channel parameters.
        /// </summary>
        private void InitChannel()
        {
            int acceptCode = 0;
            int acceptMask = 0;

            // Both handles start at -10, the same value as canERR_INVHANDLE, and are overwritten
            // only when their channel opens with canOK. A failed open therefore leaves -10 in
            // place.
            HandleTx = -10;
            HandleRx = -10;
            
            CANBusKvaserAssemblyResolver.canInitializeLibrary();

            // The first channel gets code and mask 0, and its handle goes to HandleRx, which
            // VirtualTransmit writes through.
            if (InitChanel((int)BusID, BaudRate, out int handle, acceptCode, acceptMask) == CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                HandleRx = handle;
            }

            //In Sync packet - the handle for receiving(with value 128) has not got to receive this packet, that's why we need
            //another handle for writing
            acceptCode = 128;
            acceptMask = 128;
            // The second channel on the same bus number gets code and mask 128 and becomes
            // HandleTx, the handle the read thread reads from.
            if (InitChanel((int)BusID, BaudRate, out handle, acceptCode, acceptMask) == CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                HandleTx = handle;
            }

        }

        /// <summary>
        /// This thread should be started after the connection 
        /// to CAN bus - is OK.
        /// </summary>
        private void CANMesageReadThreadFunc()
        {
            int id, dlc;
            int msgFlags = 0;
            long time;

            var msg = new byte[8];

            // The loop runs while the event stays signalled. Connect creates it signalled, and the
            // Reset in Disconnect makes WaitOne(1) return false within about 1 ms, ending the
            // thread. A null event also ends the loop.
            while (_eventCANMessageThreadExit != null && _eventCANMessageThreadExit.WaitOne(1))
            {
                // Reads from HandleTx with a 10 ms wait into the reused 8-byte buffer. Timeout and
                // no-message results are skipped, and the loop goes back to checking the event.
                CANBusKvaserAssemblyResolver.canStatus status = CANBusKvaserAssemblyResolver.canReadWait(HandleTx, out id, msg, out dlc, out msgFlags, out time, 10);

                if(status != CANBusKvaserAssemblyResolver.canStatus.canERR_TIMEOUT && status != CANBusKvaserAssemblyResolver.canStatus.canERR_NOMSG)
                {

                    // The flags must equal canMSG_STD exactly; a standard frame carrying any other
                    // flag bit goes to the error branch instead.
                    if (msgFlags == CANBusKvaserAssemblyResolver.canMSG_STD)
                    {
                        // Frames with identifier 128 are dropped here; all others are decoded by
                        // ReceiveProcessing.
                        if (id != 128)
                        {
                            // Any exception from ReceiveProcessing, including anything raised
                            // through FireReceiveFrame, is swallowed so a single frame cannot end
                            // the read thread.
                            try
                            {
                                ReceiveProcessing(id, msg, dlc);
                            }
                            catch (Exception )
                            {
                                //Ignore all exceptions.
                            }
                            msgFlags = 0;
                            
                        }
                    }
                    else
                    {
                        // Overrun flags are passed over; any other flag value fetches the
                        // library's error text for the status into a local.
                        switch (msgFlags)
                        {
                            case CANBusKvaserAssemblyResolver.canMSGERR_HW_OVERRUN:
                                break;

                            case CANBusKvaserAssemblyResolver.canMSGERR_SW_OVERRUN:
                                break;

                            default:
                                {
                                    if (status != CANBusKvaserAssemblyResolver.canStatus.canERR_NOMSG)
                                    {
                                        CANBusKvaserAssemblyResolver.canGetErrorText(status, out string errorText);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function is called by a separated thread after the connection is opened
        /// and receive function is ready to get frames from stack.
        /// </summary>
        /// <param name="cobID">Identifier of the packet (combination of source and node IDs).</param>
        /// <param name="data">Raw data of the packet.</param>
        /// <param name="dataLength">Length of the raw data.</param>
        private void ReceiveProcessing(int cobID, byte[] data, int dataLength)
        {   
            // The 11-bit identifier splits into function bits (mask 0x780) and node id (mask
            // 0x7F). For example, identifier 0x1A5 gives function bits 0x180 and node 0x25, which
            // is 37.
            CANFunctionCode messageSourceFuncCode = (CANFunctionCode)(cobID & 0x780);
            ushort sourceNodeId = (ushort)(cobID & 0x7F);
            // Per-node buffers from the base class indexer; each function code has its own frame
            // slot and wait event.
            CANNodeData canData = this[sourceNodeId];

            switch (messageSourceFuncCode)
            {
                // SYNC-coded frames are stored in the CANFrameEMCY slot and raised, but no wait
                // event is set, and WaitForCANObject has no case for them.
                case CANFunctionCode.SYNC:
                    canData.CANFrameEMCY.InitializeFrame(messageSourceFuncCode, sourceNodeId, data, (ushort)dataLength);
                    FireReceiveFrame(canData.CANFrameEMCY);
                    break;
                case CANFunctionCode.PDO1_tx:
                    // Each case follows the same order: fill the node's frame slot, signal its
                    // wait event so a blocked VirtualReceive can copy the data, then raise the
                    // receive event.
                    canData.CANFramePDO1.InitializeFrame(messageSourceFuncCode, sourceNodeId, data, (ushort)dataLength);
                    canData.EventPDO1.Set();
                    FireReceiveFrame(canData.CANFramePDO1);
                    break;
                case CANFunctionCode.PDO2_tx:
                    canData.CANFramePDO2.InitializeFrame(messageSourceFuncCode, sourceNodeId, data, (ushort)dataLength);
                    canData.EventPDO2.Set();
                    FireReceiveFrame(canData.CANFramePDO2);
                    break;
                case CANFunctionCode.PDO3_tx:
                    canData.CANFramePDO3.InitializeFrame(messageSourceFuncCode, sourceNodeId, data, (ushort)dataLength);
                    canData.EventPDO3.Set();
                    FireReceiveFrame(canData.CANFramePDO3);
                    break;
                case CANFunctionCode.PDO4_tx:
                    canData.CANFramePDO4.InitializeFrame(messageSourceFuncCode, sourceNodeId, data, (ushort)dataLength);
                    canData.EventPDO4.Set();
                    FireReceiveFrame(canData.CANFramePDO4);
                    break;
                case CANFunctionCode.SDO_tx:
                    canData.CANFrameSDO.InitializeFrame(messageSourceFuncCode, sourceNodeId, data, (ushort)dataLength);
                    canData.EventSDO.Set();
                    FireReceiveFrame(canData.CANFrameSDO);
                    break;
                default:
                    break;
            }

        }

        
        /// <summary>
        /// When we receive a frame for a certain packet type, we reset the wait event for the opposite type.
        /// So the function you call after the one that enters the correct packet type, will wait for the
        /// correct packet.
        /// </summary>
        /// <param name="cobID"></param>
        private void PrepareWriting(int cobID)
        {

            // Decodes the outgoing identifier with the same masks as ReceiveProcessing; a NONE
            // function code skips the reset.
            CANFunctionCode messageSourceFuncCode = (CANFunctionCode)(cobID & 0x780);

            if (messageSourceFuncCode == CANFunctionCode.NONE)
            {
                return;
            }

            ushort destNodeId = (ushort)(cobID & 0x7F);
            CANNodeData nodeData = this[destNodeId];

            // A PDOn_rx or SDO_rx write resets the same event that the PDOn_tx or SDO_tx reply
            // sets. This clears any signal left by an earlier reply, so a following VirtualReceive
            // waits for a new frame.
            switch (messageSourceFuncCode)
            {
                case CANFunctionCode.PDO1_rx:
                    nodeData.EventPDO1.Reset();
                    break;
                case CANFunctionCode.PDO2_rx:
                    nodeData.EventPDO2.Reset();
                    break;
                case CANFunctionCode.PDO3_rx:
                    nodeData.EventPDO3.Reset();
                    break;
                case CANFunctionCode.PDO4_rx:
                    nodeData.EventPDO4.Reset();
                    break;
                case CANFunctionCode.SDO_rx:
                    nodeData.EventSDO.Reset();
                    break;
            }
        }

        /// <summary>
        /// Write particular object into corresponding bus, this function is blocking.
        /// The parameter errorText is filling only if error occurred.
        /// </summary>
        /// <param name="obj">Can object to send.</param>
        /// <returns>Success or error.</returns>
        public override bool VirtualTransmit(CANFrame obj, out string errorText)
        {
            // errorText stays empty unless the library reports a failing status.
            errorText = string.Empty;

            // Up to 10 write attempts, 10 ms apart, but only while the driver reports a full
            // transmit buffer; any other status ends the loop at once.
            ushort retries = 10;
            
            CANBusKvaserAssemblyResolver.canStatus status = CANBusKvaserAssemblyResolver.canStatus.canERR_INVHANDLE;

            ushort cobID = obj.CobID;
            int length = obj.Length;
            byte[] message = obj.FrameData;

            // Resetting the event and writing both happen under LockTx, which Connect and
            // Disconnect also hold. Another transmit therefore cannot slip in between these two
            // steps.
            lock (LockTx)
            {
                PrepareWriting(cobID);

                while (retries-- > 0)
                {
                    // Frames go out on HandleRx as standard-identifier frames, using the frame's
                    // own CobID, length and data.
                    status = CANBusKvaserAssemblyResolver.canWrite(HandleRx, cobID, message, length, CANBusKvaserAssemblyResolver.canMSG_STD);

                    if (status != CANBusKvaserAssemblyResolver.canStatus.canERR_TXBUFOFL)
                    {
                        break;
                    }

                    Thread.Sleep(10);
                }

                if (retries == 0)
                {
                    return false;
                }

                // On a failing status, the library's error text for that status is returned in
                // errorText.
                if (status != CANBusKvaserAssemblyResolver.canStatus.canOK)
                {
                    CANBusKvaserAssemblyResolver.canGetErrorText(status, out errorText);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Read particular CAN object from CAN bus.
        /// </summary>
        /// <param name="cObj">Object to read into.</param>
        /// <param name="timeout">Timeout for reading object from bus.</param>
        /// <returns>Success or error.</returns>
        public override bool VirtualReceive(ref CANFrame cObj, int timeout)
        {
            // A null frame fails at once without waiting.
            if (cObj == null)
            {
                return false;
            }

            ushort nodeId = cObj.NodeID;

            CANNodeData nodeData = this[nodeId];

            // The event to wait on is chosen by the frame's function code. Codes other than SDO_tx
            // and PDO1 to PDO4_tx get WaitHandle.WaitTimeout straight away and so fail.
            int seccessLoopPass = WaitForCANObject(cObj, timeout, nodeData);

            if (seccessLoopPass == WaitHandle.WaitTimeout)
            {
                return false;
            }

            // A result of 0 is also treated as failure. Only other values lead to copying the
            // stored frame data into cObj.
            if (seccessLoopPass == 0)
            {
                return false;
            }
            CopyCANObjectData(cObj, nodeData);
            return true;
        }

        /// <summary>
        /// Connect to can bus and run all threads, all units with such node-id
        /// must be connected to bus, that we try to connect. If some error occur in base
        /// connect function, then this function will call to disconnect. 
        /// </summary>
        /// <param name="timeout">Timeout for connection.</param>
        /// <returns>Success or error.</returns>
        public override bool Connect(int timeout, out IDriveErrorObject error)
        {
            // LockTx is held for the whole setup, so transmits cannot start while the channels and
            // thread are prepared. An already connected bus returns true without changes.
            lock (LockTx)
            {
                error = null;
                if (Connected)
                {
                    return true;
                }

                // Channels are opened before base.Connect and are closed again if base.Connect
                // fails.
                InitChannel();

                if (!base.Connect(timeout, out error))
                {
                    CloseChanel(HandleRx);
                    CloseChanel(HandleTx);
                    return false;
                }

                // Created signalled with manual reset. The read loop only runs while it stays set,
                // so it must exist and be set before the thread starts.
                _eventCANMessageThreadExit = new EventWaitHandle(true, EventResetMode.ManualReset);
                _readCANMessageThread = new Thread(CANMesageReadThreadFunc) {IsBackground = true};

                if (_readCANMessageThread == null)
                {
                    base.Disconnect();
                    error =
                        DriveErrorObject.CreateDriveLibraryErrorObject(
                            (int)LibraryErrorCodes.InternalError, 
                            LibraryErrorDescriptions.InternalError);
                    return false;
                }

                _readCANMessageThread.Start();

                // Polls every 10 ms for the thread to come alive. With timeout 100 it gives up
                // after 11 sleeps, when iTime reaches 110. Giving up resets the event, disconnects
                // the base and closes both channels.
                int iTime = 0;
                while (!_readCANMessageThread.IsAlive)
                {
                    Thread.Sleep(10);
                    iTime += 10;
                    if (iTime > timeout)
                    {
                        _eventCANMessageThreadExit.Reset();
                        base.Disconnect();
                        CloseChanel(HandleRx);
                        CloseChanel(HandleTx);
                        error =
                        DriveErrorObject.CreateDriveLibraryErrorObject(
                            (int)LibraryErrorCodes.InternalError,
                            LibraryErrorDescriptions.LibraryErrorCodes_TimeoutError);  
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Disconnect from the bus and all objects connected by this can bus.
        /// </summary>
        public override void Disconnect()
        {
            // Returns early when not connected; Connected is read before LockTx is taken.
            if (!Connected)
            {
                return;
            }
            lock (LockTx)
            {
                if (_eventCANMessageThreadExit != null)
                {
                    // Resetting the event makes the read loop exit at its next check; Join then
                    // waits up to DisconnectTimeout for it to finish.
                    _eventCANMessageThreadExit.Reset();
                }

                if (_readCANMessageThread != null && _readCANMessageThread.IsAlive)
                {
                    _readCANMessageThread.Join(DisconnectTimeout);
                }

                // The fields are cleared whether or not the thread ended within the timeout. The
                // handles are closed with canClose alone, without canBusOff.
                _readCANMessageThread = null;
                _eventCANMessageThreadExit = null;
                CANBusKvaserAssemblyResolver.canClose(HandleRx);
                CANBusKvaserAssemblyResolver.canClose(HandleTx);
            }
            
            // base.Disconnect runs after LockTx has been released.
            base.Disconnect();
        }

        /// <summary>
        /// Waits for a certain CAN object from a certain node.
        /// </summary>
        private int WaitForCANObject(
            CANFrame cObj,
            int timeout,
            CANNodeData nodeData)
        {
            int successLoopPass = WaitHandle.WaitTimeout;
            switch (cObj.FunctionCode)
            {
                case CANFunctionCode.SDO_tx:
                    successLoopPass = WaitForAny(nodeData.EventSDO, timeout);
                    break;
                case CANFunctionCode.PDO1_tx:
                    successLoopPass = WaitForAny(nodeData.EventPDO1, timeout);
                    break;
                case CANFunctionCode.PDO2_tx:
                    successLoopPass = WaitForAny(nodeData.EventPDO2, timeout);
                    break;
                case CANFunctionCode.PDO3_tx:
                    successLoopPass = WaitForAny(nodeData.EventPDO3, timeout);
                    break;
                case CANFunctionCode.PDO4_tx:
                    successLoopPass = WaitForAny(nodeData.EventPDO4, timeout);
                    break;
            }
            return successLoopPass;
        }

        /// <summary>
        /// Copy relevant can object to a buffer object.
        /// </summary>
        private static void CopyCANObjectData(CANFrame cObj, CANNodeData nodeData)
        {
            // Copies the last stored frame data for the function code into cObj. VirtualReceive
            // calls this only after a successful wait, and unlisted codes copy nothing.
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

        // Open condition
        private CANBusKvaserAssemblyResolver.canStatus InitChanel(int nCan, uint baudRate, out int handle, int acceptCode, int acceptMask)
        {
            // The channel is opened with canOPEN_REQUIRE_EXTENDED. A negative handle is reported
            // as canERR_INVHANDLE without any further library calls.
            handle = CANBusKvaserAssemblyResolver.canOpenChannel(nCan, CANBusKvaserAssemblyResolver.canOPEN_REQUIRE_EXTENDED);
            if (handle < 0)
            {
                return CANBusKvaserAssemblyResolver.canStatus.canERR_INVHANDLE;
            }

            CANBusKvaserAssemblyResolver.canStatus stat;
            // Bus timing comes from the BaudRate property. The 10K constant sets 10000 with
            // segments 5, 2, 1, 1. The 83K constant, reached from key 20, sets 20000 with the same
            // segments. The value 800 sets 800000 with 6, 3, 2, 1. All other results pass the
            // predefined constant itself with zero timing values.
            switch (GetBaudRateIndex(BaudRate))
            {
                case CANBusKvaserAssemblyResolver.canBITRATE_10K:
                    stat = CANBusKvaserAssemblyResolver.canSetBusParams(handle, 10000, 5, 2, 1, 1, 0);
                    break;
                case CANBusKvaserAssemblyResolver.canBITRATE_83K:
                    stat = CANBusKvaserAssemblyResolver.canSetBusParams(handle, 20000, 5, 2, 1, 1, 0);
                    break;
                case 800:
                    stat = CANBusKvaserAssemblyResolver.canSetBusParams(handle, 800000, 6, 3, 2, 1, 0);
                    break;
                case CANBusKvaserAssemblyResolver.canBITRATE_50K:
                case CANBusKvaserAssemblyResolver.canBITRATE_100K:
                case CANBusKvaserAssemblyResolver.canBITRATE_125K:
                case CANBusKvaserAssemblyResolver.canBITRATE_250K:
                case CANBusKvaserAssemblyResolver.canBITRATE_500K:
                case CANBusKvaserAssemblyResolver.canBITRATE_1M:
                    stat = CANBusKvaserAssemblyResolver.canSetBusParams(handle, GetBaudRateIndex(BaudRate), 0, 0, 0, 0, 0);
                    break;
                default:
                    stat = CANBusKvaserAssemblyResolver.canSetBusParams(handle, GetBaudRateIndex(BaudRate), 0, 0, 0, 0, 0);
                    break;
            }
            
            // On failure, each step closes the channel and returns that step's status. The out
            // handle still holds the closed number, so callers store it only on canOK.
            if (stat != CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                CloseChanel(handle);
                return stat;
            }

            stat = CANBusKvaserAssemblyResolver.canSetBusOutputControl(handle, CANBusKvaserAssemblyResolver.canDRIVER_NORMAL);

            if (stat != CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                CloseChanel(handle);
                return stat;
            }

            stat = CANBusKvaserAssemblyResolver.canBusOn(handle);
            if (stat != CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                CloseChanel(handle);
                return stat;
            }

            // The acceptance mask is set before the code, both as standard-identifier filters.
            stat = CANBusKvaserAssemblyResolver.canAccept(handle, acceptMask, CANBusKvaserAssemblyResolver.canFILTER_SET_MASK_STD);
            if (stat != CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                CloseChanel(handle);
                return stat;
            }

            stat = CANBusKvaserAssemblyResolver.canAccept(handle, acceptCode, CANBusKvaserAssemblyResolver.canFILTER_SET_CODE_STD);
            if (stat != CANBusKvaserAssemblyResolver.canStatus.canOK)
            {
                CloseChanel(handle);
                return stat;
            }
            return CANBusKvaserAssemblyResolver.canStatus.canOK;
        }

        // Close function
        private void CloseChanel(int handle)
        {
            CANBusKvaserAssemblyResolver.canBusOff(handle);
            CANBusKvaserAssemblyResolver.canClose(handle);
        }

        /// <summary>
        /// Keys look like KvaserId3 for bus 3. The static overload builds the same key from a
        /// node's info, so a bus and its nodes map to one key.
        /// </summary>
        public override string GetBusKey()
        {
            return $"KvaserId{BusID}";
        }

        public static string GetBusKey(ICANNodeInfo node)
        {
            return $"KvaserId{node.CANBusID}";
        }
    }
}
