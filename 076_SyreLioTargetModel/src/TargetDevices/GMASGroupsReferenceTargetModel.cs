/*
 * Represents one axis as a member of a GMAS group: it stores the axis number and group name as XML
 * attributes, builds dictionary names from the parent GMAS name and the group name, and takes a
 * GMAS communication object from outside rather than connecting itself. Connected only reports
 * whether that object is set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Target.Model.TargetDevices
{
    [Serializable]
    public class GMASGroupsReferenceTargetModel : TargetModel
    {
        private IGMASCommunication _communication;

        [XmlIgnore]
        private int _numberAxis = 0;

        [XmlAttribute]
        public int NumberAxis
        {
            get { return _numberAxis; }
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged,
                // including the renumbering done by GMASGroupAxesCollection.
                _numberAxis = value;
                OnPropertyChanged(new PropertyChangedEventArgs("NumberAxis"));
            }
        }

        [XmlAttribute]
        public string GroupName { get; set; }


        
        public GMASGroupsReferenceTargetModel()
        {
        }

        public GMASGroupsReferenceTargetModel(string name) : base(name)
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
            // A value that is not an IGMASCommunication is stored as null, which makes Connected
            // false.
            set { _communication = value as IGMASCommunication; OnPropertyChanged("Communication"); }
        }


        public override string DictionaryName
        {
            get
            {
                // Example: parent name G1, GroupName Grp and Name Ax give G1.Group.Grp.Ax;
                // DictionaryPrefix gives the same string without the final name.
                return ParentGMASName + ".Group." + GroupName + "." +Name;
            }
        }

        public override string DictionaryPrefix
        {
            get
            {
                return ParentGMASName + ".Group." + GroupName + ".";
            }
        }

        /// <summary>
        /// The Group's axes doesn't have own connection. Only the whole GMAS has.
        /// This method always return false.
        /// </summary>
        /// <returns></returns>
        public override bool Connect()
        {
            // Returns false whatever CommunicationInfo holds.
            if (CommunicationInfo != null && CommunicationInfo.Type != SenderTypes.Offline)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// The Group's axes doesn't have own connection. Only the whole GMAS has.
        /// Thus this method do nothing.
        /// </summary>
        public override void Disconnect()
        {
            // Only reads Connected; the communication reference is left in place, also when called
            // from OnDispose.
            var disconnected = Connected;
        }

        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                return (_communication != null);
            }
        }

        #region Override methods

        public override bool Equals(object obj)
        {
            // Two references are equal only if the base comparison agrees and their axis numbers
            // match.
            if (!base.Equals(obj))
                return false;

            var axisObj = obj as GMASGroupsReferenceTargetModel;

            return ((axisObj != null) && (axisObj.NumberAxis == NumberAxis));
        }

        #endregion

    }
}
