/*
 * Groups state for one CAN node: its ID, a CANBus, a CANFrame slot each for SDO, four PDOs and
 * EMCY, and a ManualResetEvent each for SDO and the four PDOs. The constructor creates every frame
 * empty and every event unsignaled. Nothing in this class fills a slot or sets, resets or waits on
 * an event, so pairing a frame with its event is left to the callers.
 */
#region

using System.Threading;
using DraleLix.Common.EASComponents;

#endregion

namespace DraleLix.Drive.EASComponents.DriveCAN
{
    public class CANNodeData
    {
        public CANNodeData(ushort nodeID, CANBus canBus)
        {
            // A ManualResetEvent stays signaled after Set until Reset is called, releasing every
            // waiter meanwhile.
            _eventSDO = new ManualResetEvent(false);
            _eventPDO1 = new ManualResetEvent(false);
            _eventPDO2 = new ManualResetEvent(false);
            _eventPDO3 = new ManualResetEvent(false);
            _eventPDO4 = new ManualResetEvent(false);
            _canFrameSDO = new CANFrame();
            _canFramePDO1 = new CANFrame();
            _canFramePDO2 = new CANFrame();
            _canFramePDO3 = new CANFrame();
            _canFramePDO4 = new CANFrame();
            _canFrameEMCY = new CANFrame();
            CANnodeID = nodeID;
            CANbus = canBus;
        }

        #region Fields

        private ushort _canNodeID;
        private CANBus _canBus;
        private CANFrame _canFrameSDO;
        private CANFrame _canFramePDO1;
        private CANFrame _canFramePDO2;
        private CANFrame _canFramePDO3;
        private CANFrame _canFramePDO4;
        /// <summary>
        /// EMCY has a frame slot but no matching event.
        /// </summary>
        private CANFrame _canFrameEMCY;
        /// <summary>
        /// The events are readonly and exposed only through getters, so each stays the same object
        /// for the instance's lifetime, while frame slots can be swapped through their setters.
        /// </summary>
        private readonly ManualResetEvent _eventSDO;
        private readonly ManualResetEvent _eventPDO1;
        private readonly ManualResetEvent _eventPDO2;
        private readonly ManualResetEvent _eventPDO3;
        private readonly ManualResetEvent _eventPDO4;

        #endregion

        #region Properties

        public ushort CANnodeID
        {
            get { return _canNodeID; }
            set { _canNodeID = value; }
        }

        public CANBus CANbus
        {
            get { return _canBus; }
            // Unlike CANDS301.CANbus, this setter only stores the bus and subscribes to no bus
            // events.
            set
            {
                _canBus = value;
            }
        }

        public CANFrame CANFrameSDO
        {
            get { return _canFrameSDO; }
            set { _canFrameSDO = value; }
        }

        public CANFrame CANFramePDO1
        {
            get { return _canFramePDO1; }
            set { _canFramePDO1 = value; }
        }

        public CANFrame CANFramePDO2
        {
            get { return _canFramePDO2; }
            set { _canFramePDO2 = value; }
        }

        public CANFrame CANFramePDO3
        {
            get { return _canFramePDO3; }
            set { _canFramePDO3 = value; }
        }

        public CANFrame CANFramePDO4
        {
            get { return _canFramePDO4; }
            set { _canFramePDO4 = value; }
        }

        public CANFrame CANFrameEMCY
        {
            get { return _canFrameEMCY; }
            set { _canFrameEMCY = value; }
        }

        public ManualResetEvent EventSDO
        {
            get { return _eventSDO; }
        }
        public ManualResetEvent EventPDO1
        {
            get { return _eventPDO1; }
        }

        public ManualResetEvent EventPDO2
        {
            get { return _eventPDO2; }
        }

        public ManualResetEvent EventPDO3
        {
            get { return _eventPDO3; }
        }

        public ManualResetEvent EventPDO4
        {
            get { return _eventPDO4; }
        }

        #endregion
        
    }
}
