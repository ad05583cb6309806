/*
 * Parses one DataType element of a device dictionary. It reads a name, a bit size and a base type,
 * and fills three keyed collections: sub-items by sub-index, array bounds by position and
 * enumeration entries by their value. ProfileEtherCAT creates one of these for each DataType node
 * and calls FromXml on it. Each child element is parsed by the FromXml method of its own element
 * class.
 */
using System.Collections.Generic;
using System.Xml;
using Common.Logging;
using SyreLio.Core.XML;

// ReSharper disable once CheckNamespace
namespace SyreLio.EtherCAT.Slave_XML
{
    public class DataTypeEtherCAT
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof(DataTypeEtherCAT));

        public string Name { get; set; }
        public int BitSize { get; set; }

        public string BaseType { get; set; }

        public int LBound { get; set; }

        public int Elements { get; set; }

        public Dictionary<int, DataTypeElementEtherCAT> DataTypeElementList { get; set; }
        public Dictionary<int, ArrayInfoElementEtherCAT> ArrayInfoList { get; set; }
        public Dictionary<int, EnumInfoElementEtherCAT> EnumInfoList { get; set; }

        public DataTypeEtherCAT()
        {
            DataTypeElementList = new Dictionary<int, DataTypeElementEtherCAT>();
            ArrayInfoList = new Dictionary<int, ArrayInfoElementEtherCAT>();
            EnumInfoList = new Dictionary<int, EnumInfoElementEtherCAT>();
        }

        /// <summary>
        /// The three dictionaries are created by the constructor; this method adds to them and does
        /// not replace them.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            var xmlNodeName = node.SelectSingleNode("Name");
            if (xmlNodeName != null)
            {
                Name = xmlNodeName.InnerText;
            }
            var xmlNodeBitSize = node.SelectSingleNode("BitSize");
            if (xmlNodeBitSize != null)
            {
                BitSize = XmlUtils.GetInt(xmlNodeBitSize.InnerText);
            }
            var xmlNodeBaseType = node.SelectSingleNode("BaseType");
            if (xmlNodeBaseType != null)
            {
                BaseType = xmlNodeBaseType.InnerText;
            }
            var xmlNodeListSubItem = node.SelectNodes("SubItem");
            if (xmlNodeListSubItem != null)
            {
                if (xmlNodeListSubItem.Count > 0)
                {
                    foreach (XmlNode xmlNodeSubItem in xmlNodeListSubItem)
                    {
                        var dataTypeElement = new DataTypeElementEtherCAT();
                        dataTypeElement.FromXml(xmlNodeSubItem);
                        // A sub-item without SubIdx takes the current entry count as its key, so
                        // two such sub-items get 0 and 1. Mixed input can collide: if a sub-item
                        // with SubIdx 1 comes first, a following sub-item without SubIdx also gets
                        // key 1.
                        if (dataTypeElement.SubIndex == -1)
                        {
                            dataTypeElement.SubIndex = DataTypeElementList.Count;
                        }

                        if (!DataTypeElementList.ContainsKey(dataTypeElement.SubIndex))
                        {
                            DataTypeElementList.Add(dataTypeElement.SubIndex, dataTypeElement);
                        }
                        else
                        {
                            // On a duplicate sub-index, the first sub-item is kept, the later one
                            // is dropped, and a debug message is logged.
                            Log.Debug("xml Error did not Subindex, DataType.Name - " + Name);
                        }


                    }
                }



                var xmlNodeListArrayInfo = node.SelectNodes("ArrayInfo");
                if (xmlNodeListArrayInfo != null)
                {
                    if (xmlNodeListArrayInfo.Count > 0)
                    {
                        // ArrayInfo entries are keyed 0, 1, 2 and so on in document order, so key
                        // 0 is the first ArrayInfo node.
                        var i = 0;
                        foreach (XmlNode xmlNodeArrayInfo in xmlNodeListArrayInfo)
                        {
                            var arrayInfoElement = new ArrayInfoElementEtherCAT();
                            arrayInfoElement.FromXml(xmlNodeArrayInfo);
                            ArrayInfoList.Add(i++, arrayInfoElement);
                        }
                    }
                }

                var xmlNodeListEnumInfo = node.SelectNodes("EnumInfo");
                if (xmlNodeListEnumInfo != null)
                {
                    if (xmlNodeListEnumInfo.Count > 0)
                    {
                        foreach (XmlNode xmlNodeEnumInfo in xmlNodeListEnumInfo)
                        {
                            var enumInfoElement = new EnumInfoElementEtherCAT();
                            enumInfoElement.FromXml(xmlNodeEnumInfo);
                            // The key is the Enum value. If two EnumInfo nodes have the same
                            // value, Dictionary.Add throws ArgumentException. A missing Enum child
                            // gives the key 0 on a new element.
                            EnumInfoList.Add(enumInfoElement.Enum, enumInfoElement);
                        }
                    }
                }
            }
        }

        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDataTypes)
        {

        }
    }

}
