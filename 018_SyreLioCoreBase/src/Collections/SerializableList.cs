/*
 * Stores a list as XML, each element written as an item element carrying its runtime type name
 * through XmlSerializerHelper; reading keeps the items that deserialize and counts the rest in
 * ReadXmlErrorsNumber.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace SyreLio.Core.Base.Collections
{
    [XmlRoot("list")]
    public class SerializableList<T> : List<T>, IXmlSerializable
    {
        public const string s_Item = "item";
        public SerializableList()
        {
            ReadXmlErrorsNumber = 0;
        }
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The count is reset on each call, so it reflects only the latest ReadXml.
            ReadXmlErrorsNumber = 0;
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty) return;

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                object val = XmlSerializerHelper.ReadItem(s_Item, reader, typeof(T));
                if (val != null)
                {
                    T item = (T)val;
                    base.Add(item);
                }
                else
                    ReadXmlErrorsNumber++;
                // Skips whitespace so the loop test sees the next item or the list's closing
                // element.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public int ReadXmlErrorsNumber { get; set; }
        public void WriteXml(XmlWriter writer)
        {
            foreach (T item in this)
            {
                XmlSerializerHelper.WriteItem(item, s_Item, writer);
            }
        }

    }
}
