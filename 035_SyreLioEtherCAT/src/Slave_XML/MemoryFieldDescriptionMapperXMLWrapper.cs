/*
 * Reads BitsTable entries under an ArrayOfBitsTable root and sorts them into four lists by their
 * OffsetStr text. Entries containing 06y go to ListBitsTable06 and those containing 080 go to
 * ListBitsTable08. The remaining entries go to ListBitsTable09 if they come after the first 080
 * entry, and to ListBitsTable otherwise.
 */
namespace SyreLio.EtherCAT.Slave_XML {
    using System.Collections.Generic;
    using System.Xml;

    using SyreLio.Core.XML;

    public class MemoryFieldDescriptionMapperXMLWrapper : XmlDocumentWrapperEx {

        public List<BitsTable> ListBitsTable { get; set; }
        public List<BitsTable> ListBitsTable06 { get; set; }
        public List<BitsTable> ListBitsTable08 { get; set; }
        public List<BitsTable> ListBitsTable09 { get; set; }

        public string RootString = "ArrayOfBitsTable";


        public MemoryFieldDescriptionMapperXMLWrapper(string path) : base(path) {
            ListBitsTable = new List<BitsTable>();
            ListBitsTable06 = new List<BitsTable>();
            ListBitsTable08 = new List<BitsTable>();
            ListBitsTable09 = new List<BitsTable>();
        }

        public void FromXml() {
            XmlNode node = SelectSingleNode(RootString);

            if (node == null) {
                return;
            }

            // Once the first 080 entry sets this flag, it stays true, so file order decides
            // between ListBitsTable and ListBitsTable09. For offsets A, 080, B, A lands in
            // ListBitsTable and B in ListBitsTable09.
            bool setValue = false;

            XmlNodeList listBits = node.SelectNodes("BitsTable");
            if (listBits != null) {
                foreach (XmlNode memoryMap in listBits) {
                    var bits = new BitsTable();

                    bits.FromXml(memoryMap);

                    // 06y is tested first, so an offset containing both 06y and 080 goes to
                    // ListBitsTable06 and does not set the flag. The lists are never cleared, so
                    // calling FromXml again adds every entry a second time.
                    if (bits.OffsetStr.Contains("06y")) {
                        ListBitsTable06.Add(bits);
                    }
                    else if (bits.OffsetStr.Contains("080")) {
                        ListBitsTable08.Add(bits);
                        setValue = true;
                    }
                    else if (setValue) {
                        ListBitsTable09.Add(bits);
                    }
                    else {
                        ListBitsTable.Add(bits);
                    }
                }
            }
        }

        protected override XmlElement CreateXmlRoot() {
            var root = CreateElement(RootString);
            return root;
        }
    }
}
