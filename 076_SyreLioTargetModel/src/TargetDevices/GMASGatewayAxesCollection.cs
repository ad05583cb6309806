/*
 * Holds gateway axis references keyed by name and maps them to and from a flat run of Axis
 * elements with Name and NumberAxis attributes, so XmlSerializer can use it through
 * IXmlSerializable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SyreLio.Target.Model.TargetDevices
{
    [Serializable]
    [TypeConverter(typeof(CollectionConverter))]
    public class GMASGatewayAxesCollection : Dictionary<string, GMASGatewayReferenceTargetModel>,
        IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Clear();

            // Reading starts at the reader's current node and stops at the first node not named
            // Axis; no wrapper start or end element is consumed here.
            while (reader.Name == "Axis")
            {
                string name = string.Empty;
                int number = 0;
                try
                {
                    name = reader.GetAttribute("Name");
                    number = int.Parse(reader.GetAttribute("NumberAxis"));
                    if (!string.IsNullOrEmpty(name) && number > 0)
                    {
                        var axis = new GMASGatewayReferenceTargetModel(name) {NumberAxis = number};
                        Add(name, axis);
                    }
                }
                catch
                {
                }
                finally
                {
                    // Advancing in finally keeps the loop moving when an entry is rejected, so a
                    // duplicate name, a missing or non-numeric NumberAxis, or a number of zero or
                    // less drops only that entry.
                    reader.Read();
                }
            }
        }


        public void WriteXml(XmlWriter writer)
        {
            foreach (string key in Keys)
            {
                writer.WriteStartElement("Axis");
                // The name is taken from the stored model, not from the dictionary key.
                writer.WriteAttributeString("Name", this[key].Name);
                writer.WriteAttributeString("NumberAxis", this[key].NumberAxis.ToString());
                writer.WriteEndElement();
            }
        }
    }
}
