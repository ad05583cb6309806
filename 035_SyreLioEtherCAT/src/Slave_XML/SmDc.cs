/*
 * Reads a timing entry from an XML node: the No attribute, cycle and shift times with their
 * attributes, and the Pdo references with their OSFac values.
 */
using System.Collections.Generic;
using System.Xml;
using SyreLio.Core.XML;


namespace SyreLio.EtherCAT.Slave_XML
{
    public class SmDc
    {
        public int No { get; set; }
        public int CycleTime { get; set; }
        public int CycleTimeFactor { get; set; }
        public int ShiftTime { get; set; }
        public int ShiftTimeMinAfterSync { get; set; }
        public int ShiftTimeMinBeforeFrame { get; set; }
        public Dictionary<string, int> PdoList { get; set; }

        public SmDc()
        {
            PdoList = new Dictionary<string, int>();
        }
        public void FromXml(XmlNode node)
        {
            
            No = XmlUtils.GetInt(XmlUtils.GetAttributeText(node, "No"));
            XmlNode tempNode = node.SelectSingleNode("CycleTime");
            if (tempNode != null)
            {
                // The raw value is integer-divided by 1000, e.g. 1000000 becomes 1000 and 999
                // becomes 0.
                CycleTime = XmlUtils.GetInt(tempNode.InnerText) / 1000;
                CycleTimeFactor = XmlUtils.GetInt(XmlUtils.GetAttributeText(tempNode, "Factor"));
            }
            else
            {
                // Without a CycleTime child the time is 0 and the factor is 1.
                CycleTime = 0;
                CycleTimeFactor = 1;
            }
            // Without a ShiftTime child the three shift values keep their current values, which
            // are 0 on a new instance.
            tempNode = node.SelectSingleNode("ShiftTime");
            if (tempNode != null)
            {
                ShiftTime = XmlUtils.GetInt(tempNode.InnerText) / 1000;
                ShiftTimeMinAfterSync = XmlUtils.GetInt(XmlUtils.GetAttributeText(tempNode, "MinAfterSync"));
                ShiftTimeMinBeforeFrame = XmlUtils.GetInt(XmlUtils.GetAttributeText(tempNode, "MinBeforeFrame"));
            }

            //PDOs
            XmlNodeList nodeList = node.SelectNodes("Pdo");
            if (nodeList != null)
            {
                string data;
                int shift;
                foreach (XmlNode tempNode1 in nodeList)
                {
                    data = tempNode1.InnerText;
                    shift = XmlUtils.GetInt(XmlUtils.GetAttributeText(tempNode1, "OSFac"));
                    // PdoList is keyed by the Pdo element's text with OSFac as the value; a
                    // repeated text keeps the first OSFac.
                    if (!PdoList.ContainsKey(data))
                        PdoList.Add(data, shift);
                }
            }

        }

    }
}
