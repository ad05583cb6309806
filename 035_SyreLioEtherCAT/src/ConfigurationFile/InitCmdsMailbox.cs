/*
 * Represents a mailbox initialization command addressed by an object index and subindex, adding
 * access, timeout and Ccs settings to the shared command fields. Each field check marks its input
 * with a colour string and passes a running validity flag along, and SetIsValidParameter chains
 * all five checks. Setting Index or SubIndex re-runs its own check at once. ToXml writes an
 * InitCmd element with CompleteAccess as an attribute and the rest as child elements, and FromXml
 * reads that layout back after the base reads the shared fields.
 */
using System;
using System.Diagnostics;
using System.Xml;
using SyreLio.Core.XML;
using SyreLio.Core.Base.Strings;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    [DebuggerDisplay("InitCmdsMailbox - Comment={Comment}")]
    public class InitCmdsMailbox : InitCmdBase
    {
        private int _completeAccess;
        private int _timeout;
        private int _index;
        /// <summary>
        /// Colour strings for the edit fields: colorbrush when the value is out of range,
        /// colorWhite otherwise.
        /// </summary>
        private string indexBackground;
        private int _subIndex;
        private string subIndexBackground;
        private bool _isValid;

        public int CompleteAccess
        {
            get { return _completeAccess; }
            set
            {
                _completeAccess = value;
                OnPropertyChanged("CompleteAccess");
            }
        }
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                _timeout = value;
                OnPropertyChanged("Timeout");
            }
        }
        public int Ccs { get; set; }
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
                // The check's result is discarded; only IndexBackground changes, so a bad index
                // shows at once without touching IsValid.
                IsValidIndex(true);
            }
        }
        public string IndexBackground
        {
            get { return indexBackground; }
            set
            {
                indexBackground = value;
                OnPropertyChanged("IndexBackground");
            }
        }
        public int SubIndex
        {
            get { return _subIndex; }
            set
            {
                _subIndex = value;
                OnPropertyChanged("SubIndex");
                IsValidSubIndex(true);
            }
        }
        public string SubIndexBackground
        {
            get { return subIndexBackground; }
            set
            {
                subIndexBackground = value;
                OnPropertyChanged("SubIndexBackground");
            }
        }
        public string IndexType { get; set; }
        /// <summary>
        /// None of the checks in this class update IsValid; they return their result instead.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Starts with CompleteAccess 0 and Ccs 1; _isValid is set through the field, so no IsValid
        /// notification is raised here.
        /// </summary>
        public InitCmdsMailbox(string type)
        {
            IndexType = type;

            CompleteAccess = 0;
            Ccs = 1;
            _isValid = true;
        }

        /// <summary>
        /// Each check receives the running flag instead of being short-circuited, so all checks run
        /// and every bad field is marked; the result is true only if all five pass.
        /// </summary>
        public override bool SetIsValidParameter()
        {
            bool val = true;
            val = IsValidTransitions(val);
            val = IsValidComment(val);
            val = IsValidData(val);
            val = IsValidIndex(val);
            val = IsValidSubIndex(val);
            return val;
        }

        public override bool IsValidSubIndex(bool val)
        {
            // Valid subindex range is 0 to 0xFF inclusive: 0 passes, 256 fails.
            if ((SubIndex < 0) || (SubIndex > 0xff))
            {
                SubIndexBackground = colorbrush;
                val = false;
            }
            else
            {
                SubIndexBackground = colorWhite;
            }
            return val;
        }
        public override bool IsValidIndex(bool val)
        {
            // Index must be 1 to 0xFFFF; unlike SubIndex, 0 is rejected.
            if ((Index <= 0) || (Index > 0x0000ffff))
            {
                IndexBackground = colorbrush;
                val = false;
            }
            else
            {
                IndexBackground = colorWhite;
            }
            return val;
        }
        public override bool IsValidData(bool val)
        {
            // Data must be non-blank, of even length and parse as hex: "0A1B" passes, "ABC" fails
            // on its odd length.
            if (string.IsNullOrWhiteSpace(Data) || ((Data.Length % 2) != 0))
            {
                DataBackground = colorbrush;
                val = false;
            }
            else
            {
                long valueToBeChecked;
                bool ret;
                ret = StringHelper.TryParseHexInt64(Data, out valueToBeChecked);
                if (!ret)
                {
                    DataBackground = colorbrush;
                    val = false;
                }
                else
                {
                    DataBackground = colorWhite;
                }
            }
            return val;
        }
        public override bool IsValidComment(bool val)
        {
            if (string.IsNullOrWhiteSpace(Comment))
            {
                CommentBackground = colorbrush;
                val = false;
            }
            else
            {
                CommentBackground = colorWhite;
            }
            return val;
        }
        public override bool IsValidTransitions(bool val)
        {
            // An empty transition list is invalid; a valid one returns to colorBackground rather
            // than colorWhite, matching SetValueIsEnabled.
            if (Transitions.Count == 0)
            {
                TransitionsListBackground = colorbrush;
                val = false;
            }
            else
            {
                TransitionsListBackground = colorBackground;
            }
            return val;
        }
        /// <summary>
        /// Resets every field colour to its neutral value without running any check.
        /// </summary>
        public override void SetValueIsEnabled()
        {
            TransitionsListBackground = colorBackground;
            CommentBackground = colorWhite;
            DataBackground = colorWhite;
            IndexBackground = colorWhite;
            SubIndexBackground = colorWhite;
        }

        #region EQUALS

        /// <summary>
        /// Index in hex, subindex in decimal, then Data and the transitions text: Index 7186,
        /// SubIndex 1, Data "0100" gives "0x1C12:1 0100 " followed by the transitions.
        /// </summary>
        public string GetKeyUser()
        {
            return string.Format("0x{0:X}:{1} {2} {3}",
              _index, _subIndex, Data, GetTransitionsString());
        }
        #endregion

        public override XmlNode ToXml(XmlDocumentWrapperEx xmlWrapper, XmlNode xmlNode)
        {
            XmlNode ourNode = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmd", null);
            foreach (string transition in Transitions) // sstart;psop
            {
                xmlWrapper.AppendNode(ourNode, "Transition", transition);
            }

            // A global setting chooses between a CDATA section and escaped text for the comment.
            if (StaticUtility.Utility.IsWriteCDATA())
            {
            xmlWrapper.AppendNode(ourNode, "Comment", xmlWrapper.CreateCDataSection(Comment));
            }
            else
            {
                xmlWrapper.AppendNode(ourNode, "Comment", Comment);
            }

            // Attribute
            xmlWrapper.AppendObjectAttribute(ourNode, "CompleteAccess", CompleteAccess);

            // CompleteAccess is the only value written as an attribute; the others follow as child
            // elements in this order.
            xmlWrapper.AppendNode(ourNode, "IndexType", IndexType);
            xmlWrapper.AppendNode(ourNode, "Timeout", Timeout);
            xmlWrapper.AppendNode(ourNode, "Ccs", Ccs);
            xmlWrapper.AppendNode(ourNode, "Index", Index);
            xmlWrapper.AppendNode(ourNode, "SubIndex", SubIndex);
            xmlWrapper.AppendNode(ourNode, "Data", Data);

            xmlNode.AppendChild(ourNode);
            return ourNode;
        }

        public override void FromXml(XmlNode xmlNodeInitCmd)
        {
            base.FromXml(xmlNodeInitCmd);
            // The attribute may hold a number or a boolean word: a 0 result is re-checked against
            // the raw text, so "true" in any letter case or "1" gives 1, and anything else stays
            // 0.
            CompleteAccess = XmlUtils.GetAttributeInt(xmlNodeInitCmd, "CompleteAccess");
            if (CompleteAccess == 0)
            {
                string Text = XmlUtils.GetAttributeText(xmlNodeInitCmd, "CompleteAccess");
                if (Text.ToUpper().Equals("TRUE") || (Text.Equals("1")))
                {
                    CompleteAccess = 1;
                }
            }
            IndexType = XmlUtils.GetNodeValue(xmlNodeInitCmd, "IndexType");
            Timeout = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Timeout");
            Ccs = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Ccs");
            // Assigning Index and SubIndex runs their range checks, so loaded values are coloured
            // straight away.
            Index = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Index");
            SubIndex = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "SubIndex");
        }
    }
}
