/*
 * Holds one bit description read from an XML node's Descr and Bit attributes, keeping the Bit text
 * and its integer form.
 */
namespace SyreLio.EtherCAT.Slave_XML {
    using System.Xml;

    using Core.Base.Strings;
    using Core.XML;

    public class BitDescrVariant {
        public string Bit { get; set; }
        public int BitValue { get; set; }
        public string Descr { get; set; }

        public void FromXml(XmlNode node) {
            this.Descr = XmlUtils.GetAttributeText(node, "Descr");
            this.Bit = XmlUtils.GetAttributeText(node, "Bit");

            int bit;
            // The parse result is not checked; BitValue takes whatever value the out argument
            // holds.
            StringHelper.TryParseInt32(this.Bit, out bit);

            this.BitValue = bit;
        }
    }
}
