using System.Xml;
using SyreLio.Core.XML;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// The port of the previous slave that this slave hangs off (0..3 for ports A..D) and that
    /// slave's physical address, as the PreviousPort element of a configuration file.
    /// </summary>
    public class SlavePreviousPort
    {
        public short PrevPort { get; set; }

        public int PhysAddr { get; set; }

        /// <summary>True when the previous slave is known.</summary>
        public bool IsPrevPort { get; set; }

        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeSlave)
        {
            if (!IsPrevPort)
                return;
            XmlNode previousPort = xmlWrapper.AppendNode(xmlNodeSlave, "PreviousPort", null);
            xmlWrapper.AppendObjectAttribute(previousPort, "Selected", 1);
            xmlWrapper.AppendNode(previousPort, "Port", ((char)('A' + PrevPort)).ToString());
            xmlWrapper.AppendNode(previousPort, "PhysAddr", PhysAddr);
        }

        public void FromXml(XmlNode xmlPreviousPort)
        {
            string port = xmlPreviousPort.GetNodeValue("Port");
            PrevPort = (short)(port.Length == 1 ? char.ToUpperInvariant(port[0]) - 'A' : 0);
            PhysAddr = xmlPreviousPort.GetNodeValueInt("PhysAddr");
            IsPrevPort = true;
        }
    }
}
