/*
 * Holds the configuration of one target as a flat set of settings (I/O channel counts, cycle
 * times, CAN bus rate, feature flags, an identifier) and reports every change through
 * INotifyPropertyChanged. Each public property wraps one private field, and its setter stores the
 * value and then calls NotifyPropertyChanged with the property's own name. Properties marked
 * XmlAttribute make up the persisted XML form, while RuntimeStatus and StartRuntimeAtTargetStartup
 * are excluded and live only in memory. The constructor's defaults remain for any attribute
 * missing from a loaded document, because XmlSerializer builds the object through the
 * parameterless constructor before it assigns attributes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Strings;
using static SyreLio.Target.Model.Properties.Resources;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Describes the properties and behavior of a Target
    /// </summary>
    [Serializable]
    public class TargetParameters : ITargetParameters, INotifyPropertyChanged
    {
        /// <summary>
        /// These backing fields do not define the stored form, because XmlSerializer handles only
        /// public members; the XmlAttribute properties below do.
        /// </summary>
        [XmlIgnore]
        private uint anInputCount;
        [XmlIgnore]
        private uint anOutputCount;
        [XmlIgnore]
        private BaudRateCAN baudRateCAN;
        [XmlIgnore]
        private uint bGCycleTime;
        [XmlIgnore]
        private bool can;
        [XmlIgnore]
        private uint cycleTime;
        [XmlIgnore]
        private TimeDivider cycleTimeDivider;
        [XmlIgnore]
        private int cycleTimeModulo;
        [XmlIgnore]
        private uint diInputCount;
        [XmlIgnore]
        private uint diOutputCount;
        [XmlIgnore]
        private bool doutSupport;
        [XmlIgnore]
        private string functionality;
        /// <summary>
        /// This is the only field with an initializer of its own, so heartbeat support starts
        /// enabled while the other flags start false and the counts and times start at zero.
        /// </summary>
        [XmlIgnore]
        private bool hbtSupport = true;
        [XmlIgnore]
        private uint iOModuleType;
        [XmlIgnore]
        private uint mBCycleTime;
        [XmlIgnore]
        private NNC nnc;
        [XmlIgnore]
        private bool receiveFBstatus;
        [XmlIgnore]
        private string resID;
        [XmlIgnore]
        private uint syncDelayTime;

        [XmlIgnore]
        private uint runtimeStatus;
        [XmlIgnore]
        private uint startRuntimeAtTargetStartup;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetParameters"/> class
        /// </summary>
        public TargetParameters()
            : base()
        {
            this.baudRateCAN = BaudRateCAN.KbitPerSecond125;
            // The default functionality text comes from the project resources through the static
            // using of Resources.
            this.functionality = DefaultFunctionality;
            this.nnc = NNC.Nc;
            // The identifier comes from the clock time within the current hour: seconds plus
            // minutes times 60, which gives a value from 0 to 3599. At 14:07:25 it is 25 + 7 * 60
            // = 425, turned into text by StringHelper. Objects created at the same minute and
            // second, even in different hours, get the same value.
            this.resID = StringHelper.ToString(DateTime.Now.Second + (DateTime.Now.Minute * 60));
            // Because RuntimeStatus is excluded from XML, a loaded object also starts at zero
            // here, whatever status it had when it was saved.
            this.runtimeStatus = (uint)0;
        }

        [XmlAttribute]
        public uint AnInputCount
        {
            get
            {
                return this.anInputCount;
            }
            set
            {
                // The setter stores the value and notifies with no equality check, so assigning
                // the current value still raises PropertyChanged; every property in this class
                // works the same way.
                this.anInputCount = value;
                // This literal must match the property name exactly, because listeners filter on
                // PropertyChangedEventArgs.PropertyName; if the property is renamed and this text
                // is not, its notifications stop without any error.
                NotifyPropertyChanged("AnInputCount");
            }
        }

        [XmlAttribute]
        public uint AnOutputCount
        {
            get
            {
                return this.anOutputCount;
            }
            set
            {
                this.anOutputCount = value;
                NotifyPropertyChanged("AnOutputCount");
            }
        }

        [XmlAttribute]
        [TypeConverter(typeof(System.ComponentModel.EnumConverter))]
        public BaudRateCAN BaudRateCAN
        {
            get
            {
                return this.baudRateCAN;
            }
            set
            {
                this.baudRateCAN = value;
                NotifyPropertyChanged("BaudRateCAN");
            }
        }

        [XmlAttribute]
        public uint BGCycleTime
        {
            get
            {
                return this.bGCycleTime;
            }
            set
            {
                this.bGCycleTime = value;
                NotifyPropertyChanged("BGCycleTime");
            }
        }

        [XmlAttribute]
        public bool CAN
        {
            get
            {
                return this.can;
            }
            set
            {
                this.can = value;
                NotifyPropertyChanged("CAN");
            }
        }

        [XmlAttribute]
        public uint CycleTime
        {
            get
            {
                return this.cycleTime;
            }
            set
            {
                this.cycleTime = value;
                NotifyPropertyChanged("CycleTime");
            }
        }

        [XmlAttribute]
        public TimeDivider CycleTimeDivider
        {
            get
            {
                return this.cycleTimeDivider;
            }
            set
            {
                this.cycleTimeDivider = value;
                NotifyPropertyChanged("CycleTimeDivider");
            }
        }

        /// <summary>
        /// Unlike the other numeric settings, the modulo is signed, so negative values are accepted
        /// and written to XML as they are.
        /// </summary>
        [XmlAttribute]
        public int CycleTimeModulo
        {
            get
            {
                return this.cycleTimeModulo;
            }
            set
            {
                this.cycleTimeModulo = value;
                NotifyPropertyChanged("CycleTimeModulo");
            }
        }

        [XmlAttribute]
        public uint DiInputCount
        {
            get
            {
                return this.diInputCount;
            }
            set
            {
                this.diInputCount = value;
                NotifyPropertyChanged("DiInputCount");
            }
        }

        [XmlAttribute]
        public uint DiOutputCount
        {
            get
            {
                return this.diOutputCount;
            }
            set
            {
                this.diOutputCount = value;
                NotifyPropertyChanged("DiOutputCount");
            }
        }

        [XmlAttribute]
        public bool DoutSupport
        {
            get
            {
                return this.doutSupport;
            }
            set
            {
                this.doutSupport = value;
                NotifyPropertyChanged("DoutSupport");
            }
        }

        [XmlAttribute]
        public string Functionality
        {
            get
            {
                return this.functionality;
            }
            set
            {
                this.functionality = value;
                NotifyPropertyChanged("Functionality");
            }
        }

        [XmlAttribute]
        public bool HbtSupport
        {
            get
            {
                return this.hbtSupport;
            }
            set
            {
                this.hbtSupport = value;
                NotifyPropertyChanged("HbtSupport");
            }
        }

        [XmlAttribute]
        public uint IOModuleType
        {
            get
            {
                return this.iOModuleType;
            }
            set
            {
                this.iOModuleType = value;
                NotifyPropertyChanged("IOModuleType");
            }
        }

        [XmlAttribute]
        public uint MBCycleTime
        {
            get
            {
                return this.mBCycleTime;
            }
            set
            {
                this.mBCycleTime = value;
                NotifyPropertyChanged("MBCycleTime");
            }
        }

        [XmlAttribute]
        public NNC Nnc
        {
            get
            {
                return this.nnc;
            }
            set
            {
                this.nnc = value;
                NotifyPropertyChanged("Nnc");
            }
        }

        [XmlAttribute]
        public bool ReceiveFBstatus
        {
            get
            {
                return this.receiveFBstatus;
            }
            set
            {
                this.receiveFBstatus = value;
                NotifyPropertyChanged("ReceiveFBstatus");
            }
        }

        [XmlAttribute]
        public string ResID
        {
            get
            {
                return this.resID;
            }
            set
            {
                this.resID = value;
                NotifyPropertyChanged("ResID");
            }
        }

        [XmlAttribute]
        public uint SyncDelayTime
        {
            get
            {
                return this.syncDelayTime;
            }
            set
            {
                this.syncDelayTime = value;
                NotifyPropertyChanged("SyncDelayTime");
            }
        }

        /// <summary>
        /// Runtime status
        /// </summary>
        [XmlIgnore]
        public uint RuntimeStatus
        {
            // XmlIgnore keeps the status out of the serialized attributes, so it is never saved
            // with the other settings.
            get
            {
                return this.runtimeStatus;
            }
            set
            {
                this.runtimeStatus = value;
                NotifyPropertyChanged("RuntimeStatus");
            }
        }

        /// <summary>
        /// This setting is also not persisted and reads zero after loading; it is a uint rather
        /// than a bool, and nothing here limits its value.
        /// </summary>
        [XmlIgnore]
        public uint StartRuntimeAtTargetStartup
        {
            get
            {
                return this.startRuntimeAtTargetStartup;
            }
            set
            {
                this.startRuntimeAtTargetStartup = value;
                NotifyPropertyChanged("StartRuntimeAtTargetStartup");
            }
        }

        /// <summary>
        /// Notifies a change to the underlying model.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and the call does nothing, so changes made
            // before a listener attaches are not replayed to it later.
            if (this.PropertyChanged != null)
            {
                // The sender is this instance, so a listener attached to several parameter objects
                // can tell which one changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
