using System.Xml.Serialization;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model.TargetDevices
{
    public class GMASGatewayReferenceTargetModel : TargetModel
    {
        private IGMASCommunication _communication;

        [XmlAttribute]
        public int NumberAxis { get; set; }

        [XmlAttribute]
        public string GroupName { get; set; }

        public GMASGatewayReferenceTargetModel()
        {
        }

        public GMASGatewayReferenceTargetModel(string name) : base(name)
        {
        }
        protected override void OnDispose()
        {
            Disconnect();
        }

        [XmlIgnore]
        public override ICommunication Communication
        {
            get { return _communication; }
            // Only an IGMASCommunication is kept; any other channel type is stored as null, which
            // also makes Connected false.
            set { _communication = value as IGMASCommunication; OnPropertyChanged("Communication"); }
        }

        public override string DictionaryName
        {
            get
            {
                // Key is the parent's name, ".Gateway..", then this axis's name; GroupName is not
                // part of it.
                return  ParentGMASName + ".Gateway.." + Name;
            }
        }

        /// <summary>
        /// The Gateway's axes doesn't have own connection. Only the whole GMAS has.
        /// This method always return false.
        /// </summary>
        /// <returns></returns>
        public override bool Connect()
        {
            // Both branches return false, so this never connects whatever CommunicationInfo holds.
            if (CommunicationInfo != null && CommunicationInfo.Type != SenderTypes.Offline)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// The Gateway's axes doesn't have own connection. Only the whole GMAS has.
        /// Thus this method do nothing.
        /// </summary>
        public override void Disconnect()
        {
            // Only reads the state; the channel is not released, so Connected is unchanged.
            var disconnected = Connected;
        }

        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                // "Connected" only means a GMAS channel has been assigned; it does not check the
                // link.
                return (_communication!=null);
            }
        }
    }
}
