using System.Collections.Generic;
using System.Xml;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class EepromEtherCAT
    {
        public string ConfigData { get; set; }
        public string BootStrap { get; set; }
        public int ByteSize { get; set; }
        public Dictionary<int, CategoryEtherCAT> CategoryList { get; set; }

        /// <summary>
        /// CategoryList is rebuilt on every call. It is filled from the Category children, keyed by
        /// each one's CatNo.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            XmlNode tempNode = node.SelectSingleNode("ByteSize");
            if (tempNode != null)
                ByteSize = SyreLio.Core.XML.XmlUtils.GetInt(tempNode.InnerText);

            tempNode = node.SelectSingleNode("ConfigData");
            if (tempNode != null)
                ConfigData = tempNode.InnerText;

            tempNode = node.SelectSingleNode("BootStrap");
            if (tempNode != null)
                BootStrap = tempNode.InnerText;

            //Categories
            CategoryList = new Dictionary<int, CategoryEtherCAT>();
            XmlNodeList nodeList = node.SelectNodes("Category");
            CategoryEtherCAT category;
            if (nodeList != null)
            {
                foreach (XmlNode tempNode1 in nodeList)
                {
                    category = new CategoryEtherCAT();
                    category.FromXml(tempNode1);
                    // With the same CatNo twice, or two entries without a CatNo (both 0), the
                    // first one wins.
                    if (!CategoryList.ContainsKey(category.CatNo))
                        CategoryList.Add(category.CatNo, category);
                }
            }
        }       
    }
}
