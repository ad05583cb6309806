/*
 * Holds a slave's distributed-clock settings and writes them into, or reads them from, a "DC" XML
 * element. ToXml builds the element and attaches it under the given parent. FromXml fills this
 * instance from a node's children and returns the same instance, so it can be chained after the
 * parameterless constructor.
 */
using System.Xml;
using SyreLio.Core.XML;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class SlaveDC
    {
        #region Properties

        public int ReferenceClock { get; set; }
        public int CycleTime0 { get; set; }
        public int CycleTime1 { get; set; }

        public int ShiftTime0 { get; set; }
                
        public int ShiftTime1 { get; set; }

        #endregion //Properties

        #region C'tor

        public SlaveDC()
        {
    
        }

        public SlaveDC(int referenceClock, int cycleTime0, int cycleTime1, int shiftTime, int shiftTime1 )
        {
            ReferenceClock = referenceClock;
            CycleTime0 = cycleTime0;
            CycleTime1 = cycleTime1;
            ShiftTime0 = shiftTime;
            ShiftTime1 = shiftTime1;
        }
        #endregion

        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            // The DC element is filled with its children before it is attached to xmlNode.
            XmlNode DC = xmlWrapper.CreateNode(XmlNodeType.Element, "DC", null);

            xmlWrapper.AppendNode(DC, "ReferenceClock", ReferenceClock);
            xmlWrapper.AppendNode(DC, "CycleTime0", CycleTime0);
            xmlWrapper.AppendNode(DC, "CycleTime1", CycleTime1);
            // ShiftTime0 is stored under the element name "ShiftTime", which FromXml reads back
            // into ShiftTime0.
            xmlWrapper.AppendNode(DC, "ShiftTime", ShiftTime0);

            xmlNode.AppendChild(DC);
        }

        /// <summary>
        /// Overwrites ReferenceClock, CycleTime0, CycleTime1 and ShiftTime0 from child elements of
        /// xmlConfig. It returns this instance rather than a new one.
        /// </summary>
        public SlaveDC FromXml(XmlNode xmlConfig)
        {
            ReferenceClock = XmlUtils.GetNodeValueInt(xmlConfig, "ReferenceClock");
            CycleTime0 = XmlUtils.GetNodeValueInt(xmlConfig, "CycleTime0");
            CycleTime1 = XmlUtils.GetNodeValueInt(xmlConfig, "CycleTime1");
            ShiftTime0 = XmlUtils.GetNodeValueInt(xmlConfig, "ShiftTime");

            return this;
        }
    }
}
