namespace DraleLix.Drive.EASComponents.DriveCAN
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Threading;

    /// <summary>
    /// Represents CANBus object that enables connecting to, configuring and passing CAN-messages to and from CAN board.
    /// </summary>
    public abstract class CANBus
    {
        /// <summary>
        /// Abstract function, must be overriden in derived class
        /// </summary>
        public abstract bool VirtualTransmit(CANFrame cObj, out string errorText);

        /// <summary>
        /// Abstract function, must be overriden in derived class
        /// </summary>
        public abstract bool VirtualReceive(ref CANFrame cObj, int timeout);

        /// <summary>
        /// A shared retry count for derived buses.
        /// </summary>
        protected const UInt16 TryCount = 10;

        /// <summary>
        /// Node IDs run from 1 to 128, so the entry at index i holds node i+1.
        /// </summary>
        public const int MaxNodesNumber = 128;
        private UInt32 _baudRate;
        private CANNodeData[] _nodesData;

        private readonly ManualResetEvent _terminateEvent;
        private readonly WaitHandle[] _terminateEventArr;

        protected object LockTx;

        public abstract string GetBusKey();

        private List<UInt16> _connectedDevices = new List<ushort>();

        protected CANBus()
        {
            LockTx = new object();
            _terminateEvent = new ManualResetEvent(false);
            // Slot 1 is filled in by WaitForAny for each wait, so the terminate event always sits
            // at index 0.
            _terminateEventArr = new WaitHandle[] { _terminateEvent, null };
        }

        /// <summary>
        /// Gets or sets BaudRate for this CAN bus.
        /// </summary>
        public UInt32 BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        /// <summary>
        /// Returns CANNodeData object at the given index.
        /// </summary>
        /// <param name="index">Index of the node data</param>
        protected CANNodeData this[UInt16 index] 
        {
            get 
            {
                // Returns null while disconnected. When connected, the index is zero-based (node
                // ID minus 1), and 128 or above throws.
                return _nodesData == null ? null : _nodesData[index]; 
            }
        }

        public List<UInt16> ConnectedDevices
        {
            get
            {
                return _connectedDevices;
            }
        }

        public virtual void AddDevice(CANDriveBase canNode)
        {
            // Keeps node IDs unique, so adding the same node twice has no effect.
            if (!ConnectedDevices.Contains(canNode.CANnodeID))
                ConnectedDevices.Add(canNode.CANnodeID);
        }

        public virtual void RemoveDevice(CANDriveBase canNode)
        {
            if (ConnectedDevices.Contains(canNode.CANnodeID))
                ConnectedDevices.Remove(canNode.CANnodeID);
        }

        /// <summary>
        /// Invoked when a new CAN frame is received.
        /// </summary>
        public event Action<CANFrame> ReceiveFrame;

        protected virtual void FireReceiveFrame(CANFrame obj) 
        {
            Action<CANFrame> handler = ReceiveFrame;
            if (handler != null)
                handler(obj);
        }

        /// <summary>
        /// The fallback key for unknown manufacturers. Every such node maps to the same key.
        /// </summary>
        public static string GetBusKey(ICANNodeInfo node)
        {
            return "Unknown";
        }

        public virtual bool Connect(int timeout, out IDriveErrorObject error)
        {
            error = null;

            // Connect, Disconnect and Connected take the same lock, so the node table is never
            // seen half-built.
            lock (LockTx)
            {
                // Calling Connect on an open bus returns true without rebuilding the node data.
                if (Connected)
                    return true;

                //Initialize data of all possible nodes.
                _nodesData = new CANNodeData[MaxNodesNumber];
                for (int i = 0; i < MaxNodesNumber; i++)
                    _nodesData[i] = new CANNodeData((ushort)(i + 1), this);

                return true;
            }
        }


        public virtual void Disconnect()
        {
            lock (LockTx)
            {
                if (!Connected)
                    return;

                //Set CANBus of all nodes to null
                for (int i = 0; i < MaxNodesNumber; i++)
                    _nodesData[i].CANbus = null;

                _nodesData = null;
            }
        }

        protected int DisconnectTimeout { get { return 3000; } }

        /// <summary>
        /// Gets a value indicating whether this instance is currently connected to CANCard.
        /// </summary>
        public bool Connected
        {
            get
            {
                lock (LockTx)
                {
                    // Being connected means only that the node table exists.
                    return _nodesData != null;
                }
            }
        }


        #region protected Members Events

        protected void SetTerminateEvent()
        {
            _terminateEvent.Set();
        }

        protected void ResetTerminateEvent()
        {
            _terminateEvent.Reset();
        }

        protected ManualResetEvent TerminateEvent
        {
            get { return _terminateEvent; }
        }

        /// <summary>
        /// Returns 0 if terminated, 1 if the object event fired, or WaitTimeout. It shares one
        /// array, so overlapping calls overwrite each other's slot 1.
        /// </summary>
        protected int WaitForAny(ManualResetEvent canObjectEvent, int timeout)
        {
            _terminateEventArr[1] = canObjectEvent;
            return WaitHandle.WaitAny(_terminateEventArr, timeout);
        }

        #endregion protected Members Events
    }
}
