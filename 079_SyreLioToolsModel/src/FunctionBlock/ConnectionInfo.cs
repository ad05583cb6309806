/*
 * Holds a connection's axis name and axis type, plus protocol, device and power flags, and writes
 * it to XML or reads it back. Only AxisName and AxisType are written. Reading sets just those two,
 * so ProtocolType, DeviceType and IsPowerOn go back to their defaults.
 */
using SyreLio.Core.Base.Strings;
using System;
using System.Xml;


namespace SyreLio.Tools.Model.FunctionBlock
{
    public class ConnectionInfo : IXmlEnable
    {
        #region Properties
        public string Name { get; private set; }
        public AxisType? AxisType { get; private set; }
        public string ProtocolType { get; set; }
        public string DeviceType { get; set; }
        public bool IsPowerOn { get; set; }
        #endregion Properties

        #region Ctor
        public ConnectionInfo(string name, AxisType? axisType)
        {
            Name = name;
            AxisType = axisType;
        }

        /// <summary>
        /// Gives an empty name and a null axis type.
        /// </summary>
        public ConnectionInfo()
            : this(string.Empty, null)
        {
        }
        #endregion Ctor

        #region Functions
        public void SetPowerOn(bool isOn)
        {
            IsPowerOn = isOn;
        }
        #endregion Functions

        #region Overrides
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region IXmlEnable
        /// <summary>
        /// Writes AxisName and AxisType under a fixed ConnectionInfo element. A null AxisType gives
        /// an empty AxisType element, because CreateXmlNode adds no text for null.
        /// </summary>
        public XmlElement GetXmlNode(XmlDocument doc)
        {
            XmlElement connectionInfoNode = doc.CreateElement("ConnectionInfo");
            XmlElement axisNode = XmlHelper.CreateXmlNode(doc, "AxisName", Name);
            connectionInfoNode.AppendChild(axisNode);
            XmlElement axisTypeNode = XmlHelper.CreateXmlNode(doc, "AxisType", AxisType);
            connectionInfoNode.AppendChild(axisTypeNode);

            return connectionInfoNode;
        }

        /// <summary>
        /// Same layout as the instance method, but the caller chooses the element name, and a null
        /// connectionInfo returns null rather than an element.
        /// </summary>
        public static XmlElement GetXmlNode(XmlDocument doc, ConnectionInfo connectionInfo, string nodeName)
        {
            if (connectionInfo == null)
            {
                return null;
            }
            XmlElement connectionInfoNode = doc.CreateElement(nodeName);
            XmlElement axisNode = XmlHelper.CreateXmlNode(doc, "AxisName", connectionInfo.Name);
            connectionInfoNode.AppendChild(axisNode);
            XmlElement axisTypeNode = XmlHelper.CreateXmlNode(doc, "AxisType", connectionInfo.AxisType);
            connectionInfoNode.AppendChild(axisTypeNode);

            return connectionInfoNode;
        }

        /// <summary>
        /// A null node gives an empty name and SingleAxis. A node without an AxisName or AxisType
        /// child throws XmlChildException.
        /// </summary>
        public static ConnectionInfo FromXmlNode(XmlNode node)
        {
            string axisName = string.Empty;
            AxisType axisType = FunctionBlock.AxisType.SingleAxis;
            if (node != null)
            {
                var subNode = XmlHelper.SelectSingleNode(node, "AxisName");
                axisName = subNode.InnerText;
                var xmlNode = XmlHelper.SelectSingleNode(node, "AxisType");
                // Enum.IsDefined with a string is case-sensitive and needs an exact member name.
                // So "singleaxis" or an empty element from a null AxisType leaves the default
                // SingleAxis, and a written null does not read back as null.
                if (Enum.IsDefined(typeof(AxisType), xmlNode.InnerText))
                {
                    axisType = (AxisType)StringHelper.ParseEnum(typeof(AxisType), xmlNode.InnerText);
                }
            }

            ConnectionInfo connectionInfo = new ConnectionInfo(axisName, axisType);

            return connectionInfo;
        }
        #endregion IXmlEnable
    }

}
