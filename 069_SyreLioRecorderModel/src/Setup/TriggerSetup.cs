#region

using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Core.Base.Elements;
using SyreLio.Recorder.Model.Properties;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Recording;

#endregion

namespace SyreLio.Recorder.Model.Setup
{
    /// <summary>
    /// Holds the data realted to the trigger setup
    /// </summary>
    [Serializable]
    public class TriggerSetup : INotifyPropertyChanged
    {
        /// <summary>
        /// The Target of the project
        /// </summary>
        private TargetModel _target;

        [XmlIgnore]
        public string Name
        {
            //To display
            get
            {
                if (TriggerSignal != null)
                {
                    // Targets of these kinds are prefixed with the target name, e.g.
                    // "Target.Signal". Others show the signal name alone.
                    if (TriggerSignal.Target != null &&
                        (TriggerSignal.Target.IsMaestro() || TriggerSignal.Target.TargetType == TargetType.SingleAxis ||
                         TriggerSignal.Target.TargetType == TargetType.GMASNetwork ||
                         TriggerSignal.Target.TargetType == TargetType.RmhRedundencyMotorHandling))
                    {
                        return TriggerSignal.Target.Name + "." + TriggerSignal.Name;
                    }
                    return TriggerSignal.Name;
                }
                // With no trigger signal, Event setups show BeginMotion and all others show
                // NoTrigger. ToString returns this text.
                if (Type == TriggerSetupType.Event)
                {
                    return Resources.BeginMotion;
                }
                return Resources.NoTrigger;

            }
        }

        /// <summary>
        /// Gets or sets the SignalSetup of the TriggerSetup
        /// </summary>
        [XmlElement]
        public SignalSetup TriggerSignal { get; set; }

        /// <summary>
        /// Gets or sets the Target of the signal setup
        /// </summary>
        [XmlIgnore]
        public TargetModel Target
        {
            get { return _target; }
            set
            {
                _target = value;
                if (_target != null)
                {
                    // Target is not serialized; TargetName carries it. A null target leaves
                    // TargetName unchanged.
                    TargetName = _target.Name;
                }
            }
        }

        [XmlAttribute]
        public string TargetName { get; set; }

        private TriggerSetupType _setupType;

        [XmlAttribute]
        public TriggerSetupType Type
        {
            get { return _setupType; }
            set { _setupType = value; }
        }

        [XmlIgnore]
        public bool ImmediateInvoked { get; set; }

        [XmlAttribute]
        public TriggerSlope SlopeType { get; set; }

        /// <summary>
        /// Gets or sets the GMAS slope type
        /// </summary>
        [XmlAttribute]
        public TriggerSlopeGmas SlopeTypeGmas { get; set; }

        [XmlAttribute]
        public Double Low { get; set; }

        [XmlAttribute]
        public Double High { get; set; }

        [XmlAttribute]
        public Int32 Delay { get; set; }

        private TriggerMode _trigMode;
        /// <summary>
        /// Gets or sets the TriggerMode
        /// </summary>
        [XmlAttribute]
        public TriggerMode TrigMode
        {
            get { return _trigMode; }
            set
            {
                if (_trigMode != value)
                {
                    // Updated only on a real change. After XML loading this holds the Manual mode
                    // set by the constructor when the loaded mode differs.
                    _prevTrigMode = _trigMode;
                    _trigMode = value;
                    NotifyPropertyChanged("TrigMode");
                }
            }
        }

        private TriggerMode _prevTrigMode;
        /// <summary>
        /// Gets the previous trig mode
        /// </summary>
        [XmlIgnore]
        public TriggerMode PrevTrigMode
        {
            get { return _prevTrigMode; }
            set
            {
                _prevTrigMode = value;
            }
        }

        /// <summary>
        /// Construct an instance of a setup with the parameters received
        /// </summary>
        /// <param name="signalSetup">Trigger signal</param>
        /// <param name="type">Trigger type</param>
        public TriggerSetup(SignalSetup signalSetup, TriggerSetupType type)
            : this()
        {
            TriggerSignal = signalSetup;
            // signalSetup must not be null; the target is taken from the signal.
            Target = TriggerSignal.Target;
            _setupType = type;
        }

        public TriggerSetup(TargetModel target, TriggerSetupType type)
            : this()
        {
            Target = target;
            _setupType = type;
        }



        /// <summary>
        /// Construct an instance of a setup with the defualt parameters
        /// </summary>
        public TriggerSetup()
        {
            ImmediateInvoked = false;
            // Goes through the setter, so _prevTrigMode records the prior default.
            TrigMode = TriggerMode.Manual;
            _setupType = TriggerSetupType.None;
            Delay = 0;
            SlopeType = TriggerSlope.Window;
            SlopeTypeGmas = TriggerSlopeGmas.IntoWindow;
            High = 0;
            Low = 0;
            TriggerSignal = null;
            Target = null;
        }

        public override string ToString()
        {
            return Name;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public Delegate[] GetPropertyChangedInvokationList()
        {
            return PropertyChanged == null ? new Delegate[0] : PropertyChanged.GetInvocationList();
        }

        public void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }
}
