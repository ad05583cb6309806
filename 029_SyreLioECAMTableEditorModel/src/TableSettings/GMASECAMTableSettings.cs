using SyreLio.Core.Base.Strings;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.Serialization;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.Config;
using SyreLio.Target.Model.UserUnits;

namespace SyreLio.ECAMTableEditor.Model.TableSettings
{
    /// <summary>
    /// Settings for Maestro multi-axis tables. Only the master gap and curve style setters publish
    /// follow-up events, and they skip them while IgnoreEvents is set.
    /// </summary>
    public class GMASECAMTableSettings : ECAMTableSettings
    {

        #region CQRS

        #region Commands
        #endregion

        #region Queries
        #endregion
        #endregion

        #region Private Members

        /// <summary>
        /// Whether the master gap is fixed.
        /// </summary>
        private bool isMasterGapFixed;

        /// <summary>
        /// Whether master points are relative.
        /// </summary>
        private bool relativeMasterPoints;

        /// <summary>
        /// Whether slave points are relative.
        /// </summary>
        private bool relativeSlavePoints;

        /// <summary>
        /// The slave axis.
        /// </summary>
        private TargetModel slaveAxis;

        /// <summary>
        /// Master offset.
        /// </summary>
        private double masterOffset;

        /// <summary>
        /// Slave offset.
        /// </summary>
        private double slaveOffset;

        /// <summary>
        /// Master sync position.
        /// </summary>
        private double masterSyncPosition;

        /// <summary>
        /// Master value source.
        /// </summary>
        private ECAM_VALUE_SRC_ENUM masterValueSource;

        /// <summary>
        /// Whether the curve style is fixed.
        /// </summary>
        private bool isCurveStyleFixed;

        /// <summary>
        /// The ECAM work mode.
        /// </summary>
        private ECAM_PERIODIC_ENUM ecamWorkMode;

        /// <summary>
        /// Whether automatic offset is used.
        /// </summary>
        private bool useAutoOffset;

        /// <summary>
        /// Master Gap value.
        /// </summary>
        private int masterGapValue = DefaultMasterGapValue;

        /// <summary>
        /// Master scaling factor.
        /// </summary>
        private double masterScaling = 1.0;

        /// <summary>
        /// Salve scaling factor.
        /// </summary>
        private double slaveScaling = 1.0;

        /// <summary>
        /// The curve style value.
        /// </summary>
        private CurveStyle curveStyle = CurveStyle.LinearInterp;

        /// <summary>
        /// Represents last table handler for current model.
        /// </summary>
        private uint _lastTableHandler = uint.MaxValue;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether pitch is fixed.
        /// </summary>
        /// <value>
        /// True if pitch is fixed; otherwise, pitch is variable, False.
        /// </value>
        public bool IsMasterGapFixed
        {
            get { return isMasterGapFixed; }
            set
            {
                // Assigning the same value raises no events. Many setters below always raise
                // events, even when the value is unchanged.
                if (isMasterGapFixed != value)
                {
                    isMasterGapFixed = value;
                    OnPropertyChanged("IsMasterGapFixed");
                    SendChangedEvent();

                    if (!IgnoreEvents)
                    {
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.GmasMasterGapIsFixedOrValueChanged, this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the master gap value.
        /// </summary>
        /// <value>
        /// The master gap value.
        /// </value>
        public int MasterGapValue
        {
            get { return masterGapValue; }
            set
            {
                if (masterGapValue != value)
                {
                    masterGapValue = value;
                    OnPropertyChanged("MasterGapValue");
                    SendChangedEvent();

                    if (!IgnoreEvents)
                    {
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.GmasMasterGapIsFixedOrValueChanged, this);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether master points are relative or absulute.
        /// </summary>
        /// <value>
        /// The relative master points value.
        /// </value>
        public bool RelativeMasterPoints
        {
            get { return relativeMasterPoints; }
            set
            {
                relativeMasterPoints = value;
                OnPropertyChanged("RelativeMasterPoints");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether slave points are relative or absulute.
        /// </summary>
        /// <value>
        /// The relative slave points value.
        /// </value>
        public bool RelativeSlavePoints
        {
            get { return relativeSlavePoints; }
            set
            {
                relativeSlavePoints = value;
                OnPropertyChanged("RelativeSlavePoints");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the slave axis.
        /// </summary>
        /// <value>
        /// The slave axis value.
        /// </value>
        public TargetModel SlaveAxis
        {
            get { return slaveAxis; }
            set
            {
                slaveAxis = value;
                OnPropertyChanged("SlaveAxis");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// The display unit properties do not mark the table dirty and are not copied by Clone.
        /// </summary>
        private PositionDisplayUnits _slaveAxisPositionDisplayUnits;
        public PositionDisplayUnits SlaveAxisPositionDisplayUnits
        {
            get { return _slaveAxisPositionDisplayUnits; }
            set
            {
                _slaveAxisPositionDisplayUnits = value;
                OnPropertyChanged("SlaveAxisPositionDisplayUnits");
            }
        }

        private VelocityDisplayUnits _slaveAxisVelocityDisplayUnits;
        public VelocityDisplayUnits SlaveAxisVelocityDisplayUnits
        {
            get { return _slaveAxisVelocityDisplayUnits; }
            set
            {
                _slaveAxisVelocityDisplayUnits = value;
                OnPropertyChanged("SlaveAxisVelocityDisplayUnits");
            }
        }

        /// <summary>
        /// Gets or sets the master offset.
        /// </summary>
        /// <value>
        /// The master offset.
        /// </value>
        public double MasterOffset
        {
            get { return masterOffset; }
            set
            {
                masterOffset = value;
                OnPropertyChanged("MasterOffset");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the slave offset.
        /// </summary>
        /// <value>
        /// The slave offset.
        /// </value>
        public double SlaveOffset
        {
            get { return slaveOffset; }
            set
            {
                slaveOffset = value;
                OnPropertyChanged("SlaveOffset");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the master scaling.
        /// </summary>
        /// <value>
        /// The master scaling.
        /// </value>
        public double MasterScaling
        {
            get { return masterScaling; }
            set
            {
                masterScaling = value;
                OnPropertyChanged("MasterScaling");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the slave scaling.
        /// </summary>
        /// <value>
        /// The slave scaling.
        /// </value>
        public double SlaveScaling
        {
            get { return slaveScaling; }
            set
            {
                slaveScaling = value;
                OnPropertyChanged("SlaveScaling");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the master sync position.
        /// </summary>
        /// <value>
        /// The master sync position.
        /// </value>
        public double MasterSyncPosition
        {
            get { return masterSyncPosition; }
            set
            {
                masterSyncPosition = value;
                OnPropertyChanged("MasterSyncPosition");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the master value source.
        /// </summary>
        /// <value>
        /// The master value source.
        /// </value>
        public ECAM_VALUE_SRC_ENUM MasterValueSource
        {
            get { return masterValueSource; }
            set
            {
                masterValueSource = value;
                OnPropertyChanged("MasterValueSource");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether curve style is fixed.
        /// </summary>
        /// <value>
        /// True if curve style is fixed; otherwise, curve style is variable, False.
        /// </value>
        public bool IsCurveStyleFixed
        {
            get { return isCurveStyleFixed; }
            set
            {
                if (isCurveStyleFixed != value)
                {
                    isCurveStyleFixed = value;
                    OnPropertyChanged("IsCurveStyleFixed");

                    // The follow-up event is published before the dirty event; CurveStyle uses the
                    // same order.
                    if (!IgnoreEvents)
                    {
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.FixedCurveStyleChanged, this);
                    }

                    SendChangedEvent();
                }
            }
        }

        /// <summary>
        /// Gets or sets the curve style.
        /// </summary>
        /// <value>
        /// The curve style.
        /// </value>
        public CurveStyle CurveStyle
        {
            // A change of style publishes FixedCurveStyleChanged, the same event as the fixed
            // flag, not CurveStyleChanged.
            get { return curveStyle; }
            set
            {
                curveStyle = value;
                OnPropertyChanged("CurveStyle");
                if (!IgnoreEvents)
                {
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.FixedCurveStyleChanged, this);
                }
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the ECAM work mode.
        /// </summary>
        /// <value>
        /// The ECAM work mode.
        /// </value>
        public ECAM_PERIODIC_ENUM ECAMWorkMode
        {
            get { return ecamWorkMode; }
            set
            {
                ecamWorkMode = value;
                OnPropertyChanged("ECAMWorkMode");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use automatic offset].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use automatic offset]; otherwise, <c>false</c>.
        /// </value>
        public bool UseAutoOffset
        {
            get { return useAutoOffset; }
            set
            {
                useAutoOffset = value;
                OnPropertyChanged("UseAutoOffset");
                SendChangedEvent();
            }
        }

        /// <summary>
        /// Starts at uint.MaxValue. It is not copied by Clone, so a copy starts from that value
        /// again.
        /// </summary>
        public uint LastTableHandler
        {
            get { return _lastTableHandler; }
            set { _lastTableHandler = value; }
        }
        #endregion

        /// <summary>
        /// Backing fields are copied without events. SlaveAxis is shared by reference, not copied.
        /// </summary>
        public override ECAMTableSettings Clone()
        {
            GMASECAMTableSettings settings = new GMASECAMTableSettings();
            settings.isMasterGapFixed = this.isMasterGapFixed;
            settings.masterGapValue = this.masterGapValue;
            settings.relativeMasterPoints = this.relativeMasterPoints;
            settings.relativeSlavePoints = this.relativeSlavePoints;
            settings.slaveAxis = this.slaveAxis;
            settings.masterOffset = this.masterOffset;
            settings.slaveOffset = this.slaveOffset;
            settings.masterScaling = this.masterScaling;
            settings.slaveScaling = this.slaveScaling;
            settings.masterSyncPosition = this.masterSyncPosition;
            settings.masterValueSource = this.masterValueSource;
            settings.isCurveStyleFixed = this.isCurveStyleFixed;
            settings.curveStyle = this.curveStyle;
            settings.ecamWorkMode = this.ecamWorkMode;
            settings.useAutoOffset = this.useAutoOffset;

            settings.MaxVelocity = this.MaxVelocity;
            settings.MaxAcceleration = this.MaxAcceleration;
            settings.MaxJerk = this.MaxJerk;
            settings.ShowUpperLimits = this.ShowUpperLimits;
            return settings;
        }
    }
}
