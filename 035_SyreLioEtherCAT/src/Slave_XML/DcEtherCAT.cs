/*
 * Holds a slave's distributed-clock operation modes and which one is active. FromXml fills
 * OpModeList from the device description, keyed by mode name, and makes the first mode active when
 * none is set yet. FromXmlConfig later reselects the active mode from a saved ActiveOpMode
 * element, and ToXmlConfig writes that element back, so the two form a round trip through the Name
 * and OpModeSelect attributes. A user-defined mode is a renamed copy of a listed mode that carries
 * its own settings and keeps the listed mode's name in NameOpModeSelect.
 */
using System.Collections.Generic;
using System.Xml;
using Common.Logging;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.ConfigurationFile;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class DcEtherCAT
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DcEtherCAT));

        public const string StrUserDefined = "User defined";

        public int UnknownFrmw { get; set; }
        public int Unknown64Bit { get; set; }

        public Dictionary<string, OpModeEtherCAT> OpModeList { get; set; }
        public OpModeEtherCAT ActiveOpMode { get; set; }
        public bool UserDefined { get; set; }

        public OpModeEtherCAT OpModeUser { get; set; }

        public DcEtherCAT()
        {
            ActiveOpMode = null;
            UserDefined = false;
            // Template user mode whose Name and Desc both equal StrUserDefined, the marker that
            // FromXmlConfig and ToXmlConfig test for.
            OpModeUser = new OpModeEtherCAT { Name = StrUserDefined, Desc = StrUserDefined };
        }

        public DcEtherCAT Clone()
        {
            // The shallow copy shares every field, and only OpModeList is replaced. The new
            // dictionary still refers to the same OpModeEtherCAT objects, so changing a mode
            // through the clone changes it here too.
            var clone = (DcEtherCAT)MemberwiseClone();
            clone.OpModeList = new Dictionary<string, OpModeEtherCAT>();
            if (OpModeList != null)
            {
                foreach (var opModeEtherCat in OpModeList)
                {
                    clone.OpModeList.Add(opModeEtherCat.Value.Name, opModeEtherCat.Value);
                    if (opModeEtherCat.Value.Name.Equals(ActiveOpMode.Name))
                    {
                        ActiveOpMode = opModeEtherCat.Value;
                    }
                }
            }
            return clone;
        }

        public void FromXml(XmlNode node)
        {
            var numText = XmlUtils.GetAttributeText(node, "UnknownFRMW");
            UnknownFrmw = XmlUtils.GetInt(numText);

            numText = XmlUtils.GetAttributeText(node, "Unknown64Bit");
            Unknown64Bit = XmlUtils.GetInt(numText);

            // The list is rebuilt on each call, and when two OpMode elements share a name the
            // first one is kept.
            OpModeList = new Dictionary<string, OpModeEtherCAT>();
            var nodeList = node.SelectNodes("OpMode");
            // This empty mode becomes the active mode when the description has no OpMode elements.
            // ActiveOpMode is not cleared at the start, so a mode set before the call stays
            // active.
            var opModeEtherCat = new OpModeEtherCAT();
            if (nodeList != null)
            {
                foreach (XmlNode xmlElement in nodeList)
                {
                    var opMode = new OpModeEtherCAT();
                    opMode.FromXml(xmlElement);
                    if (!OpModeList.ContainsKey(opMode.Name))
                        OpModeList.Add(opMode.Name, opMode);
                    if (ActiveOpMode == null)
                        ActiveOpMode = opMode;
                }
            }
            if (ActiveOpMode == null)
                ActiveOpMode = opModeEtherCat;
        }

        public void ToXmlConfig(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            if (ActiveOpMode == null)
                return;
            var xmlNode2 = xmlWrapper.CreateNode(XmlNodeType.Element, "ActiveOpMode", null);
            xmlWrapper.AppendObjectAttribute(xmlNode2, "Name", ActiveOpMode.Name);
            // A missing OpModeSelect defaults to the mode's own name and is stored back on the
            // mode, so a listed mode writes equal Name and OpModeSelect.
            if (ActiveOpMode.NameOpModeSelect == null)
                ActiveOpMode.NameOpModeSelect = ActiveOpMode.Name;
            xmlWrapper.AppendObjectAttribute(xmlNode2, "OpModeSelect", ActiveOpMode.NameOpModeSelect);
            xmlNode.AppendChild(xmlNode2);
            // Only the user-defined mode writes its own settings; a listed mode is restored from
            // the description through its name alone.
            if (!ActiveOpMode.Name.Equals(StrUserDefined))
                return;
            ActiveOpMode.ToXmlConfig(xmlWrapper, xmlNode);
        }

        public void FromXmlConfig(EtherCATConfigXMLWrapper wrapper, XmlNode node, int cycleTime)
        {
            var singleNode = node.SelectSingleNode("ActiveOpMode");
            if (singleNode == null)
                return;
            var nameOpMode = XmlUtils.GetAttributeText(singleNode, "Name");
            var opModeSelect = XmlUtils.GetAttributeText(singleNode, "OpModeSelect");
            // The mode is found by OpModeSelect, not by Name. For Name="User defined" and
            // OpModeSelect="DC", the listed "DC" mode is taken here and then copied below.
            if (opModeSelect != null && OpModeList.ContainsKey(opModeSelect))
                ActiveOpMode = OpModeList[opModeSelect];
            else
            {
                // When OpModeSelect is missing or unknown, both ActiveOpMode and UserDefined keep
                // their previous values.
                Log.Debug("Error: Parameter OpModeSelect=" + opModeSelect + " wrong");
                return;
            }
            if (nameOpMode.Equals(StrUserDefined))
            {
                // The user-defined settings load into a copy of the selected mode. The copy becomes
                // the active mode and keeps the listed mode as its OpModeSelect.
                var clone = ActiveOpMode.Clone();
                clone.Name = StrUserDefined;
                clone.Desc = StrUserDefined;
                clone.NameOpModeSelect = opModeSelect;
                UserDefined = true;
                clone.FromXmlConfig(node, cycleTime);
                ActiveOpMode = clone;
                return;
            }
            // A listed mode was chosen, so any earlier user-defined state is cleared.
            UserDefined = false;
        }
    }
}
