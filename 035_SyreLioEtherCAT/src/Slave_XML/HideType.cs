/*
 * Reads the ProductCode and RevisionNo attributes through Utility.GetHexOrDecValue into a uint,
 * which is widened to long. An attribute that does not parse leaves its property unchanged, 0 on a
 * new object. ProductRevision keeps the raw attribute text.
 */
using SyreLio.Core.XML;
using SyreLio.EtherCAT.StaticUtility;
using System.Xml;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class HideType
    {
        public long ProductCode { get; set; }

        public long RevisionNo { get; set; }

        public string ProductRevision { get; set; }

        public void FromXml(XmlNode xmlHideType)
        {
            uint value = 0;
            if (Utility.GetHexOrDecValue(xmlHideType.GetAttributeText("ProductCode"), ref value))
                ProductCode = value;

            value = 0;
            if (Utility.GetHexOrDecValue(xmlHideType.GetAttributeText("RevisionNo"), ref value))
                RevisionNo = value;

            ProductRevision = xmlHideType.GetAttributeText("ProductRevision");
        }
    }
}
