using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;

namespace SyreLio.Target.Model.TargetDevices
{
    /// <summary>
    /// This class provide the general functionality of GMAS child.
    /// GMAS Child inscribe all logical device that belonged the GMAS but the address of the device
    /// is not direct - it use the communication of the parent GMAS.
    /// An example, GMAS Axes group created by a parent GMAS. The GMAS axis group doesn't have "real"
    /// communication channel, instead it use GMAS's communication channel.
    /// </summary>
    public class GMASChildTargetModel : TargetModel
    {
        /// <summary>
        /// Parent device.
        /// </summary>
        private TargetModel _parent;

        private GmasChildMotionModel _motionParameters;

        /// <summary>
        /// c-tor of the class.
        /// </summary>
        public GMASChildTargetModel()
        {
        }

        /// <summary>
        /// c-tor of the class with name parameter. 
        /// </summary>
        /// <param name="name"></param>
        public GMASChildTargetModel(string name) : base(name)
        {
        }

        /// <summary>
        /// Parent device.
        /// </summary>
        [XmlIgnore]
        public TargetModel Parent
        {
            get
            {
                if (_parent == null)
                {
                    // The parent is resolved lazily by a registered command that is expected to
                    // set Parent; if that command is not registered, or it does not set it, the
                    // getter returns null and is retried on every access.
                    var cmd = CommandRepository.Instance.GetCommand("GetMaestroNetworkTargetModelParentCommand");
                    cmd?.Execute(this);
                }
                return _parent;
            }
            set { _parent = value; }
        }

        [XmlIgnore]
        public GmasChildMotionModel MotionParameters
        {
            get { return _motionParameters; }
            set
            {
                // Unhooks the old model before hooking the new one, so a replaced model no longer
                // raises changes on this object; assigning the same instance does nothing and
                // raises no event.
                if (_motionParameters != value)
                {
                    if (_motionParameters != null)
                        _motionParameters.PropertyChanged -= MotionParameters_PropertyChanged;
                    _motionParameters = value;
                    if (_motionParameters != null)
                        _motionParameters.PropertyChanged += MotionParameters_PropertyChanged;

                    OnPropertyChanged("MotionParameters");
                }
            }
        }

        /// <summary>
        /// override it to return parent communication channel.
        /// </summary>
        [XmlIgnore]
        public override ICommunication Communication
        {
            get
            {
                // With no resolved parent the child has no channel, so this returns null rather
                // than throwing.
                if (Parent == null)
                    return null;
                return Parent.Communication;
            }
            set
            {
                // The channel always belongs to the parent; assigning one here always throws.
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// override it to do nothing and return false
        /// - This is because the 	GMAS child does not have its own connect request.
        /// </summary>
        /// <returns></returns>
        public override bool Connect()
        {
            // A child never opens its own connection, so callers always get false and must connect
            // the parent instead.
            return false;
        }

        /// <summary>
        /// override it to do nothing.
        /// </summary>
        public override void Disconnect()
        {
            return;
        }

        public override bool Connected
        {
            get
            {
                // Connection state is always the parent's; it is false while the parent is
                // unresolved.
                if (Parent == null)
                    return false;
                return Parent.Connected;
            }
        }

        /// <summary>
        /// Called whenever the current motion model raises PropertyChanged; derived classes
        /// override it to react, and the base does nothing.
        /// </summary>
        protected virtual void MotionParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        { }
    }
}
