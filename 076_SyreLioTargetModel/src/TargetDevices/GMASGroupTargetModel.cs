/*
 * Models a GMAS axes group that has no channel of its own and inherits parent-based communication
 * from GMASChildTargetModel. Its member axes are serialized as the Axes element, while status,
 * last error and the motion library objects are XmlIgnore'd runtime state. Construction sets up an
 * empty axes collection and a group motion model; SetCommHandle later binds the MMCGroupAxis, and
 * until then AxisRef is null and AxisReference is 0.
 */
using System;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.UserUnits;


namespace SyreLio.Target.Model.TargetDevices
{
    [Serializable]
    public class GMASGroupTargetModel : GMASChildTargetModel, IGmasNodeModel
    {
        #region Data Members

        /// <summary>
        /// Serialized through GMASGroupAxesCollection's own ReadXml and WriteXml under the element
        /// name Axes.
        /// </summary>
        [XmlElement(ElementName = "Axes")] 
        public GMASGroupAxesCollection Axes
        {get;set;}

        /// <summary>
        /// One logger shared by all instances, used by SetCommHandle.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(GMASGroupTargetModel));

        [XmlIgnore]
        private PositionDisplayUnits _positionDisplayUnits;

        [XmlIgnore]
        private VelocityDisplayUnits _velocityDisplayUnits;

        private DeviceErrorMessage _lastErrorMessage;

        private GmasAxesGroupStatus _currentStatus;

        #endregion

        #region Properties
        
        public PositionDisplayUnits PositionDisplayUnits
        {
            get { return _positionDisplayUnits; }
            set
            {
                // Change notification fires only when the value actually differs.
                if (_positionDisplayUnits != value)
                {
                    _positionDisplayUnits = value;
                    OnPropertyChanged("PositionDisplayUnits");
                }
            }
        }

        public VelocityDisplayUnits VelocityDisplayUnits
        {
            get { return _velocityDisplayUnits; }
            set
            {
                if (_velocityDisplayUnits != value)
                {
                    _velocityDisplayUnits = value;
                    OnPropertyChanged("VelocityDisplayUnits");
                }
            }
        }

        [XmlIgnore]
        public DeviceErrorMessage LastErrorMessage
        {
            get
            {
                // Created on first read, so callers never get null; assigning null just makes the
                // next read create a fresh one.
                if (_lastErrorMessage == null)
                {
                    _lastErrorMessage = new DeviceErrorMessage();
                }
                return _lastErrorMessage;
            }
            set { _lastErrorMessage = value; }
        }

        [XmlIgnore]
        public GmasAxesGroupStatus CurrentStatus
        {
            get
            {
                // Same lazy creation as LastErrorMessage.
                if (_currentStatus == null)
                {
                    _currentStatus = new GmasAxesGroupStatus();
                }
                return _currentStatus;
            }
            set { _currentStatus = value; }
        }

        /// <summary>
        /// Axes group object.
        /// </summary>
        [XmlIgnore]
        public MMCGroupAxis MmcGroup
        {
            get; 
            private set;
        }

        /// <summary>
        /// Axes object
        /// </summary>
        [XmlIgnore]
        public MMCAxis MmcAxis
        {
            get
            {
                // Exposes the same group object through its MMCAxis type, so it is null until
                // SetCommHandle succeeds.
                return MmcGroup;
            }
        }

        /// <summary>
        /// Axis reference. This reference is real Maestro axis handle.
        /// </summary>
        [XmlIgnore]
        public ushort? AxisRef
        {
            get { return (MmcAxis ?? null)?.AxisReference; }
        }

        #endregion

        #region C-tor

        /// <summary>
        /// c-tor of this class
        /// </summary>
        public GMASGroupTargetModel()
        {
            Axes = new GMASGroupAxesCollection();
            // Going through the MotionParameters setter subscribes the base class's change handler
            // to the new model.
            MotionParameters = new GmasGroupMotionModel();
        }

        /// <summary>
        /// c-tor of this class
        /// </summary>
        public GMASGroupTargetModel(string name) : base(name)
        {
            Axes = new GMASGroupAxesCollection();
            MotionParameters = new GmasGroupMotionModel();
        }

        #endregion This class c-tors

        #region Public methods

        public void SetCommHandle(int handle)
        {
            // A handle of -1 is ignored and leaves MmcGroup as it was.
            if (handle != -1)
            {
                try
                {
                    MmcGroup = new MMCGroupAxis(Name, handle);
                }
                catch (Exception ex)
                {
                    // Construction failures are logged and swallowed, so MmcGroup keeps its
                    // previous value and the caller gets no error.
                    log.Error("cannot create new MMCGroupAxis(targetName= " + Name + " GmamsConnectionHandel= " + handle + ") exception = " + ex);
                }
            }
        }

        public ushort AxisReference
        {
            // Example: with no MmcGroup, AxisRef is null and this returns 0.
            get { return AxisRef ?? 0; }
        }

        #endregion
    }
}
