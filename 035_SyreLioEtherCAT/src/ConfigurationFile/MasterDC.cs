/*
 * Holds the master's distributed-clock settings and copies them to and from the children of a DC
 * XML element. The constructor's defaults stay until FromXml overwrites them. ToXml does not write
 * Enable. MasterMain reads that flag to decide whether a DC element is written at all.
 */
using SyreLio.Core.XML;
using System.Xml;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class MasterDC
    {
        #region Properties

        public bool Enable { get; set; }

        public int ReferenceClock { get; set; }
        public int Type { get; set; }
        public int MasterTimeAsRef { get; set; }
        #endregion

        #region Constructors

        public MasterDC()
        {
            Enable = true;
            MasterTimeAsRef = 0;
            ReferenceClock = 0;
            Type = 1;
        }

        #endregion

        #region Methods

        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            xmlWrapper.AppendNode(xmlNode, "ReferenceClock", ReferenceClock);
            xmlWrapper.AppendNode(xmlNode, "Type", Type);
            xmlWrapper.AppendNode(xmlNode, "MasterTimeAsRef", MasterTimeAsRef);
        }

        public MasterDC FromXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlConfig)
        {
            // Enable is set back to true because MasterMain calls this only when a DC element
            // exists, and it treats an absent element as disabled.
            Enable = true;
            ReferenceClock = XmlUtils.GetNodeValueInt(xmlConfig, "ReferenceClock"); ;
            Type = XmlUtils.GetNodeValueInt(xmlConfig, "Type"); ;
            MasterTimeAsRef = XmlUtils.GetNodeValueInt(xmlConfig, "MasterTimeAsRef");
            return this;
        }

        #endregion
    }
}
