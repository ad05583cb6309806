/*
 * Holds one EtherCAT initialization command and converts it to and from XML. ToXml writes an
 * InitCmd element under a given parent, and FromXml reads the same layout back. BeforeSlave and
 * Validate are written only behind a flag, so each has an Exists flag that FromXml sets from
 * whether its element is present. FromXmlList reads entries of the separate command list loaded by
 * InitCmdList, where the Adp element is taken as an AdpType code rather than an address. Clone
 * gives an independent copy for editing.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;
using SyreLio.Core.XML;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    [DebuggerDisplay("InitCmds - Comment={Comment}")]
    public class InitCmd : InitCmdBase
    {
        private int _cmd;
        public string Requires { get; set; }
        /// <summary>
        /// The setter raises the Cmd change notification; the other properties declared here are
        /// auto-properties and raise none.
        /// </summary>
        public int Cmd
        {
            get { return _cmd; }
            set
            {
                _cmd = value;
                OnPropertyChanged("Cmd");
            }
        }
        public AdpType AdpType { get; set; }
        public int Adp { get; set; }
        public int Ado { get; set; }

        /// <summary>
        /// BeforeSlave is written only when BeforeSlaveExists is true, so an explicit 0 and a
        /// missing element stay distinguishable.
        /// </summary>
        public int BeforeSlave { get; set; }
        public bool BeforeSlaveExists { get; set; }
        /// <summary>
        /// When ValidateExists is false, ToXml writes no Validate element and the three Validate
        /// values are ignored.
        /// </summary>
        public bool ValidateExists { get; set; }
        public string ValidateData { get; set; }
        public string ValidateDataMasc { get; set; }
        public int ValidateTimeout { get; set; }

        public InitCmd()
        {
        }

        /// <summary>
        /// Copies every value field and builds a new Transitions collection, so adding or removing
        /// transitions on the copy leaves the original's list untouched.
        /// </summary>
        public InitCmd Clone()
        {
            InitCmd newInitCmd = new InitCmd()
              {
                Active = Active,
                Requires = Requires,
                Cmd = Cmd,
                AdpType = AdpType,
                Adp = Adp,
                Ado = Ado,
                BeforeSlave = BeforeSlave,
                BeforeSlaveExists = BeforeSlaveExists,
                ValidateExists = ValidateExists,
                ValidateData = ValidateData,
                ValidateDataMasc = ValidateDataMasc,
                ValidateTimeout = ValidateTimeout,
                Comment = Comment,
                Data = Data,
                DataLength = DataLength,
                DataExists = DataExists,
                Transitions = new ObservableCollection<string>()
              };
            // Transitions
            foreach (string transition in Transitions)
            {
                newInitCmd.Transitions.Add((string)transition.Clone());
            }
            return newInitCmd;
        }

        public override XmlNode ToXml(XmlDocumentWrapperEx xmlWrapper, XmlNode xmlNode)
        {
            // Every written command gets a fixed Retries value of 3; no property holds it and
            // FromXml does not read it back.
            const int InitialCommandRetries = 3;
            XmlNode ourNode = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmd", null);
            foreach (string transition in Transitions)  // sstart;psop
            {
                xmlWrapper.AppendNode(ourNode, "Transition", transition);
            }

            if (BeforeSlaveExists)
            {
                xmlWrapper.AppendNode(ourNode, "BeforeSlave", BeforeSlave);
            }

            if (StaticUtility.Utility.IsWriteCDATA())
            {
                xmlWrapper.AppendNode(ourNode, "Comment", xmlWrapper.CreateCDataSection(Comment));
            }
            else
            {
                xmlWrapper.AppendNode(ourNode, "Comment", Comment);
            }

            xmlWrapper.AppendNode(ourNode, "Requires", Requires);
            xmlWrapper.AppendNode(ourNode, "Cmd", Cmd);

            // workaround for negative values: "(int) = (uint16) + (65536)"
            if (Adp < 0)
            {
                // Adp is written as an unsigned 16-bit value, e.g. -1 becomes 65536 - 1 = 65535
                // and -2 becomes 65534; FromXml maps these back.
                int adp = ((ushort.MaxValue + 1) + Adp);
                xmlWrapper.AppendNode(ourNode, "Adp", adp);
            }
            else
            {
                xmlWrapper.AppendNode(ourNode, "Adp", Adp);
            }
            xmlWrapper.AppendNode(ourNode, "Ado", Ado);

            // Data and DataLength are alternatives: with DataExists set only the Data text is
            // written, otherwise only the length.
            if (DataExists)
            {
                xmlWrapper.AppendNode(ourNode, "Data", Data);
            }
            else
            {
                xmlWrapper.AppendNode(ourNode, "DataLength", DataLength);
            }

            xmlWrapper.AppendNode(ourNode, "Retries", InitialCommandRetries);
            // The node is attached before the Validate child is added; ourNode is the same object,
            // so the later child still lands in the parent's tree.
            xmlNode.AppendChild(ourNode);

            if (ValidateExists)
            {
                XmlNode ourChildNode = xmlWrapper.CreateNode(XmlNodeType.Element, "Validate", null);
                xmlWrapper.AppendNode(ourChildNode, "Data", ValidateData);
                // DataMask is optional and is left out when the mask string is empty.
                if (ValidateDataMasc.Length > 0)
                {
                    xmlWrapper.AppendNode(ourChildNode, "DataMask", ValidateDataMasc);
                }
                xmlWrapper.AppendNode(ourChildNode, "Timeout", ValidateTimeout);

                ourNode.AppendChild(ourChildNode);
            }
            return ourNode;
        }

        public override void FromXml(XmlNode xmlNodeInitCmd)
        {
            base.FromXml(xmlNodeInitCmd);
            Requires = XmlUtils.GetNodeValue(xmlNodeInitCmd, "Requires");
            Cmd = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Cmd");
            {
            int adp = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Adp");
            // Any stored value above 10000 is taken as a wrapped negative address: 65535 - 1 -
            // 65535 = -1, and 65534 gives -2; values up to 10000 pass through unchanged.
            if (adp > 10000) {
                int ret = adp - 1 - ushort.MaxValue;
                adp = ret;
            }
            Adp = adp;
            }
            Ado = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Ado");

            // Presence is tested directly, so the flag depends on the element existing, not on the
            // value read.
            XmlNode n1 = xmlNodeInitCmd.SelectSingleNode("BeforeSlave");
            if (n1 != null)
            {
                BeforeSlave = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "BeforeSlave");
                BeforeSlaveExists = true;
            }
            else
            {
                BeforeSlaveExists = false;
            }

            // When Validate is absent only the flag is cleared; earlier Validate values stay as
            // they were.
            XmlNode n = xmlNodeInitCmd.SelectSingleNode("Validate");
            if (n != null)
            {
                ValidateData = XmlUtils.GetNodeValue(n, "Data");
                ValidateDataMasc = XmlUtils.GetNodeValue(n, "DataMask");
                ValidateTimeout = XmlUtils.GetNodeValueInt(n, "Timeout");
                ValidateExists = true;
            }
            else
            {
                ValidateExists = false;
            }
        }

        // Two different Xml
        public override void FromXmlList(InitCmdListXMLWrapper xmlWrapper, XmlNode xmlNodeInitCmd)
        {
            base.FromXmlList(xmlWrapper, xmlNodeInitCmd);
            Requires = XmlUtils.GetNodeValue(xmlNodeInitCmd, "Requires");
            Cmd = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Cmd");
            // In the list format the Adp element holds an AdpType code, cast straight to the enum;
            // Adp itself is not set and keeps its current value (0 for a new instance).
            AdpType = (AdpType)XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Adp");
            Ado = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "Ado");

            XmlNode n1 = xmlNodeInitCmd.SelectSingleNode("BeforeSlave");
            if (n1 != null)
            {
                BeforeSlave = XmlUtils.GetNodeValueInt(xmlNodeInitCmd, "BeforeSlave");
                BeforeSlaveExists = true;
            }
            else
            {
                BeforeSlaveExists = false;
            }

            XmlNode n = xmlNodeInitCmd.SelectSingleNode("Validate");
            if (n != null)
            {
                ValidateData = XmlUtils.GetNodeValue(n, "Data");
                ValidateDataMasc = XmlUtils.GetNodeValue(n, "DataMask");
                ValidateTimeout = XmlUtils.GetNodeValueInt(n, "Timeout");
                ValidateExists = true;
            }
            else
            {
                ValidateExists = false;
            }
        }
    }
}
