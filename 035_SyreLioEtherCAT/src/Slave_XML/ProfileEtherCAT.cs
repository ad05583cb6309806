/*
 * Reads a device profile: its number and, under Dictionary, the DataTypes and Objects lists. Each
 * child element is parsed by DataTypeEtherCAT or ObjectEtherCAT and stored by name or by index.
 * ToXml rebuilds a Profile element containing ProfileNo and a Dictionary with DataTypes and
 * Objects, asking each stored item to write itself. It then attaches the Profile element to the
 * device node passed in. DeviceEtherCAT creates the profile and calls both directions.
 */
using SyreLio.Core.XML;
using System.Collections.Generic;
using System.Xml;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class ProfileEtherCAT
    {

        public int ProfileNo { get; set; }

        public Dictionary<string, DataTypeEtherCAT> DataTypesList { get; set; }

        public Dictionary<string, ObjectEtherCAT> ObjectsList { get; set; }

        /// <summary>
        /// Both dictionaries stay null when Dictionary, or its DataTypes or Objects child, is
        /// missing. ToXml then writes them as empty.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            var xmlNodeProfileNo = node.SelectSingleNode("ProfileNo");
            if (xmlNodeProfileNo != null)
            {
                ProfileNo = XmlUtils.GetInt(xmlNodeProfileNo.InnerText);
            }

            var xmlNodeDictionary = node.SelectSingleNode("Dictionary");
            if (xmlNodeDictionary == null)
            {
                return;
            }
            var xmlNodeDataType = xmlNodeDictionary.SelectSingleNode("DataTypes");
            if (xmlNodeDataType != null)
            {
                DataTypesList = new Dictionary<string, DataTypeEtherCAT>();
                var xmlNodeListDataType = xmlNodeDataType.SelectNodes("DataType");
                if (xmlNodeListDataType != null)
                {
                    foreach (XmlNode xmlNodeDT in xmlNodeListDataType)
                    {
                        var dt = new DataTypeEtherCAT();
                        dt.FromXml(xmlNodeDT);
                        // Keyed by data type name. Two DataType nodes with the same Name make
                        // Dictionary.Add throw ArgumentException. A missing Name child leaves a
                        // null key, which Add rejects with ArgumentNullException.
                        DataTypesList.Add(dt.Name, dt);
                    }
                }
            }

            var xmlNodeObjects = xmlNodeDictionary.SelectSingleNode("Objects");
            if (xmlNodeObjects != null)
            {
                ObjectsList = new Dictionary<string, ObjectEtherCAT>();
                var xmlNodeListObject = xmlNodeObjects.SelectNodes("Object");
                if (xmlNodeListObject != null)
                {
                    foreach (XmlNode xmlNodeObject in xmlNodeListObject)
                    {
                        var obj = new ObjectEtherCAT();
                        obj.FromXml(xmlNodeObject);
                        // Keyed by the object's Index string. A repeated index throws
                        // ArgumentException, just as for data types.
                        ObjectsList.Add(obj.Index, obj);
                    }
                }
            }
        }

        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDevice)
        {
            // Children are added to the detached Profile element first, and the finished element
            // is appended to xmlNodeDevice last, so the device receives it complete.
            var xmlNodeProfile = xmlWrapper.CreateNode(XmlNodeType.Element, "Profile", null);
            xmlWrapper.AppendNode(xmlNodeProfile, "ProfileNo", ProfileNo);
            var xmlNodeDictionary = xmlWrapper.CreateNode(XmlNodeType.Element, "Dictionary", null);
            var xmlNodeDataTypes = xmlWrapper.CreateNode(XmlNodeType.Element, "DataTypes", null);

            // Items are written in the dictionary's enumeration order, which the Dictionary type
            // does not guarantee to match the order in which they were read.
            foreach (var item in (DataTypesList ?? new Dictionary<string, DataTypeEtherCAT>()).Values)
            {
                item.ToXml(xmlWrapper, xmlNodeDataTypes);
            }
            xmlNodeDictionary.AppendChild(xmlNodeDataTypes);

            var xmlNodeObjects = xmlWrapper.CreateNode(XmlNodeType.Element, "Objects", null);


            foreach (var item in (ObjectsList ?? new Dictionary<string, ObjectEtherCAT>()).Values)
            {
                item.ToXml(xmlWrapper, xmlNodeObjects);
            }
            xmlNodeDictionary.AppendChild(xmlNodeObjects);
            xmlNodeProfile.AppendChild(xmlNodeDictionary);
            xmlNodeDevice.AppendChild(xmlNodeProfile);

        }
    }
}
