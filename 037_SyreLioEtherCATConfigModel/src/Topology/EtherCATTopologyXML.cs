/*
 * Turns an EtherCATTopology into XML rooted at EtherCATSlaves and reads single values back by
 * slave position. ParseTopology passes each slave to AppendEtherCATSlave, which builds one
 * EtherCATSlave element. Each element holds identity attributes, one EtherCATPort child per port
 * index, PortTo children for connected non-incoming ports, and a PreviousPort child when the ID is
 * not 0. Getters re-query the document on every call and parse attribute text. They fall back to
 * ShortMaxValue, UInt32.MaxValue, 0 or false when the slave or port node is absent or the text is
 * empty.
 */
using System;
using System.Linq;
using System.Xml;

namespace SyreLio.EtherCATConfig.Model.Topology
{
    public class EtherCATTopologyXML : SyreLio.Core.XML.XmlDocumentWrapper
    {
        /// <summary>
        /// Sentinel -1, written when there is no next slave and returned by the getters for absent
        /// or empty values.
        /// </summary>
        short ShortMaxValue = -1;

        public EtherCATTopologyXML(string path = "") : base(path) { }

        public EtherCATTopologyXML(EtherCATTopology topology, string path = "")
            : this(path)
        {
            ParseTopology(topology);
        }

        public void ParseTopology(EtherCATTopology topology)
        {
            // New() is called before the argument checks, so it runs even when topology is null
            // and an ArgumentNullException follows.
            New();

            if (topology == null) throw new ArgumentNullException("topology");
            // A null Slaves list is not an error: the method returns without adding any
            // EtherCATSlave elements.
            if (topology.Slaves == null) return;

            foreach (var slave in topology.Slaves)
                AppendEtherCATSlave(slave);
        }

        protected override XmlElement CreateXmlRoot()
        {
            return base.CreateElement("EtherCATSlaves");
        }

        public void AppendEtherCATSlave(Model.Topology.EtherCATSlave slave)
        {
            // If the EtherCATSlaves root is absent, the slave is dropped silently.
            var slaves = SelectSingleNode("EtherCATSlaves");
            if (slaves == null) return;

            slaves.AppendChild(EtherCATSlave2XmlNode(slave));
        }

        XmlNode EtherCATSlave2XmlNode(Model.Topology.EtherCATSlave slave)
        {
            var slaveXmlNode = CreateNode(XmlNodeType.Element, "EtherCATSlave", null);

            // The readers parse these attributes with short.Parse, UInt32.Parse and UInt16.Parse,
            // so each value must fit its reader's type.
            AppendAttributeToXMLNode(slaveXmlNode, "ID", slave.ID);
            AppendAttributeToXMLNode(slaveXmlNode, "VendorID", slave.VendorID);
            AppendAttributeToXMLNode(slaveXmlNode, "ProductCode", slave.ProductCode);
            AppendAttributeToXMLNode(slaveXmlNode, "Revision", slave.Revision);
            AppendAttributeToXMLNode(slaveXmlNode, "Alias", slave.Alias);
            AppendAttributeToXMLNode(slaveXmlNode, "IncomingPortIndex", slave.IncomingPortIndex);
            
            // Every index from 0 to MaxPortsNumber - 1 gets an EtherCATPort child, even when the
            // port is null, so port i is always ChildNodes[i] for the readers. slave.Ports
            // therefore needs at least MaxPortsNumber entries.
            for (short i = 0; i < EtherCATSlave.MaxPortsNumber; i++)
                slaveXmlNode.AppendChild(EtherCATPort2XmlNode(slave, i));

            
            // PortTo elements are added only after all EtherCATPort children, which keeps port
            // indexes stable. For example, incoming port 0 with ports 1 and 3 connected gives
            // PortTo B and D.
            for (short i = 0; i < EtherCATSlave.MaxPortsNumber; i++)
            {
                if (i == slave.IncomingPortIndex)
                    continue;
                EtherCATPort2XmlNodeModify(slaveXmlNode, slave, i);
            }

            //ID = 0 is master
            if(slave.ID != 0)
                slaveXmlNode.AppendChild(EtherCATPrev2XmlNode(slave));

            return slaveXmlNode;
        }

        XmlNode EtherCATPort2XmlNodeModify(XmlNode xmlNodeSlave, Model.Topology.EtherCATSlave slave, short id)
        {
            var PortToXmlNode = CreateNode(XmlNodeType.Element, "PortTo", null);
          
            var port = slave.Ports[id];
            // Only non-null, connected ports attach a PortTo; otherwise the element is built but
            // not added.
            if (port != null && (port.Connected == true))
            {
                AppendAttributeToXMLNode(PortToXmlNode, "Port", GetPortById(id));
                AppendAttributeToXMLNode(PortToXmlNode, "Type", port.Type.ToString());
                AppendAttributeToXMLNode(PortToXmlNode, "NextSlaveID", port.NextSlave != null ? port.NextSlave.ID : ShortMaxValue);
                // This attribute carries the previous slave's ID itself, while
                // PreviousPort/PhysAddr adds 1001 to it.
                AppendAttributeToXMLNode(PortToXmlNode, "PrevSlavePhysAddr", slave.PrevSlave != null ? slave.PrevSlave.ID : ShortMaxValue);

                xmlNodeSlave.AppendChild(PortToXmlNode);
            }
            return PortToXmlNode;
        }

        XmlNode EtherCATPrev2XmlNode(Model.Topology.EtherCATSlave slave)
        {
            var PreviousPortXmlNode = CreateNode(XmlNodeType.Element, "PreviousPort", null);
            AppendAttributeToXMLNode(PreviousPortXmlNode, "Selected", 1);

            var PortXmlNode = CreateNode(XmlNodeType.Element, "Port", null);
            // A PrevPort outside 0 to 3 gives empty Port text.
            PortXmlNode.InnerText = (GetPortById(slave.PrevPort));
            PreviousPortXmlNode.AppendChild(PortXmlNode);

            var PhysAddrXmlNode = CreateNode(XmlNodeType.Element, "PhysAddr", null);

            // PhysAddr is 1001 plus the previous slave's ID, so ID 2 gives 1003; with no previous
            // slave the text is the literal NULL.
            if (slave.PrevSlave != null)
                PhysAddrXmlNode.InnerText = (1001 + slave.PrevSlave.ID).ToString();
            else
                PhysAddrXmlNode.InnerText = ("NULL");
            PreviousPortXmlNode.AppendChild(PhysAddrXmlNode);

            return PreviousPortXmlNode;
        }

        string GetPortById(Int32 id)
        {
            // Ids other than 0 to 3 fall through the switch and return this empty string.
            string port = string.Empty;
            switch (id)
            {
                case 0:     // A 
                    port = "A";
                    break;
                case 1:     // B
                    port = "B";
                    break;
                case 2:     // C
                    port = "C";
                    break;
                case 3:     // D
                    port = "D";
                    break;
            };
            return port;
        }

        
        XmlNode EtherCATPort2XmlNode(Model.Topology.EtherCATSlave slave,  short id)
        {
            var xmlNode = CreateNode(XmlNodeType.Element, "EtherCATPort", null);

            var port = slave.Ports[id];

            AppendAttributeToXMLNode(xmlNode, "ID", id);

            // The else branch still writes every attribute, so each port element has the same
            // attribute set whether or not the port exists.
            if (port != null)
            {
                AppendAttributeToXMLNode(xmlNode, "Type", port.Type.ToString());
                AppendAttributeToXMLNode(xmlNode, "Connected", port.Connected);
                AppendAttributeToXMLNode(xmlNode, "MsgRcvTime", port.MsgRcvTime);
                AppendAttributeToXMLNode(xmlNode, "ErrorsPerSecond", port.ErrorsPerSecond);

                AppendAttributeToXMLNode(xmlNode, "OwnerSlaveID", slave.ID);
                AppendAttributeToXMLNode(xmlNode, "NextSlaveID", port.NextSlave != null ? port.NextSlave.ID : ShortMaxValue);
            }
            else
            {
                // Numeric 0 here parses back as EtherCATPortType.NotImplement.
                AppendAttributeToXMLNode(xmlNode, "Type", 0);
                AppendAttributeToXMLNode(xmlNode, "Connected", false);
                AppendAttributeToXMLNode(xmlNode, "MsgRcvTime", 0);
                AppendAttributeToXMLNode(xmlNode, "ErrorsPerSecond", 0);

                AppendAttributeToXMLNode(xmlNode, "OwnerSlaveID", slave.ID);
                AppendAttributeToXMLNode(xmlNode, "NextSlaveID", ShortMaxValue);
            }


            return xmlNode;
        }

        public int GetEtherCATSlavesNumber()
        {
            // A null node list counts as 0 slaves.
            var slaves = SelectNodes("EtherCATSlaves/EtherCATSlave");
            return slaves != null ? slaves.Count : 0;
        }

        public XmlNode GetEtherCATSlaveNode(int index)
        {
            var slaves = SelectNodes("EtherCATSlaves/EtherCATSlave");
            // Slave index follows document order, which is append order; indexes at or beyond the
            // count return null.
            if (slaves != null && index < slaves.Count)
                return slaves[index];

            return null;
        }

        public string GetEtherCATSlaveAttribute(int index, string attribute)
        {
            var slave = GetEtherCATSlaveNode(index);
            return slave != null && slave.Attributes != null ? slave.Attributes.GetNamedItem(attribute).Value : "";
        }

        public short GetEtherCATSlaveID(int index)
        {
            string val = GetEtherCATSlaveAttribute(index, "ID");
            // Empty text yields ShortMaxValue (-1), and non-numeric text makes short.Parse throw
            // FormatException.
            return !string.IsNullOrEmpty(val) ? short.Parse(val) : ShortMaxValue;
        }

        public UInt32 GetEtherCATSlaveVendorID(int index)
        {
            string val = GetEtherCATSlaveAttribute(index, "VendorID");
            // The fallback here is UInt32.MaxValue (4294967295), not ShortMaxValue.
            return !string.IsNullOrEmpty(val) ? UInt32.Parse(val) : UInt32.MaxValue;
        }

        public UInt32 GetEtherCATSlaveProductCode(int index)
        {
            string val = GetEtherCATSlaveAttribute(index, "ProductCode");
            return !string.IsNullOrEmpty(val) ? UInt32.Parse(val) : UInt32.MaxValue;
        }

        public UInt32 GetEtherCATSlaveRevision(int index)
        {
            string val = GetEtherCATSlaveAttribute(index, "Revision");
            return !string.IsNullOrEmpty(val) ? UInt32.Parse(val) : UInt32.MaxValue;
        }

        public UInt16 GetEtherCATSlaveAlias(int index)
        {
            string val = GetEtherCATSlaveAttribute(index, "Alias");
            // In the default unchecked context, casting ShortMaxValue (-1) to UInt16 yields 65535.
            return !string.IsNullOrEmpty(val) ? UInt16.Parse(val) : (UInt16)ShortMaxValue;
        }

        public short GetEtherCATSlaveIncomingPortIndex(int index)
        {
            string val = GetEtherCATSlaveAttribute(index, "IncomingPortIndex");
            return !string.IsNullOrEmpty(val) ? short.Parse(val) : ShortMaxValue;
        }

        public XmlNode GetEtherCATSlavePortNode(int index, int portIndex)
        {
            var slave = GetEtherCATSlaveNode(index);
            // ChildNodes counts every child, so indexes 0 to MaxPortsNumber - 1 reach EtherCATPort
            // elements, higher ones reach PortTo or PreviousPort, and indexes past the last child
            // give null.
            return slave != null ? slave.ChildNodes[portIndex] : null;
        }

        public string GetEtherCATSlavePortNodeAttribute(int index, int portIndex, string attribute)
        {
            var port = GetEtherCATSlavePortNode(index, portIndex);
            return port != null && port.Attributes != null ? port.Attributes.GetNamedItem(attribute).Value : "";
        }

        public short GetEtherCATSlavePortIndex(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "ID");
            return !string.IsNullOrEmpty(val) ? short.Parse(val) : ShortMaxValue;
        }

        public EtherCATPortType GetEtherCATSlavePortType(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "Type");
            // Type is written with ToString, which gives the enum name unless the value has no
            // name; Enum.Parse reads both names and numeric text such as the 0 written for null ports.
            return !string.IsNullOrEmpty(val) ? (EtherCATPortType)Enum.Parse(typeof(EtherCATPortType), val) : EtherCATPortType.NotImplement;
        }

        public bool GetEtherCATSlavePortConnected(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "Connected");
            // bool.Parse ignores letter case, and empty text reads as not connected.
            return !string.IsNullOrEmpty(val) ? bool.Parse(val) : false;
        }
    
        public short GetEtherCATSlaveOwnerSlaveID(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "OwnerSlaveID");
            return !string.IsNullOrEmpty(val) ? short.Parse(val) : ShortMaxValue;
        }

        public short GetEtherCATSlaveNextSlaveID(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "NextSlaveID");
            return !string.IsNullOrEmpty(val) ? short.Parse(val) : ShortMaxValue;
        }

        public uint GetEtherCATSlaveMsgRcvTime(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "MsgRcvTime");
            // Empty text reads as 0 here and in GetEtherCATSlaveErrorsPerSecond.
            return !string.IsNullOrEmpty(val) ? uint.Parse(val) : (uint)0;
        }

        public uint GetEtherCATSlaveErrorsPerSecond(int index, int portIndex)
        {
            string val = GetEtherCATSlavePortNodeAttribute(index, portIndex, "ErrorsPerSecond");
            return !string.IsNullOrEmpty(val) ? uint.Parse(val) : (uint)0;
        }
    }
}
