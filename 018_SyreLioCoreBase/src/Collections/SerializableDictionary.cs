/*
 * Stores a dictionary as XML: each entry becomes an item element holding a key element and, when
 * the value is non-null, a value element, each written and read through XmlSerializerHelper with
 * its runtime type name. Reading logs and skips entries whose key or value could not be restored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Common.Logging;

namespace SyreLio.Core.Base.Collections
{
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private static readonly ILog log = LogManager.GetLogger("SerializableDictionary<TKey, TValue>");
        public const string s_Item = "item";
        public const string s_Key = "key";
        public const string s_Value = "value";


        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on the dictionary's own element, and an empty element yields no
        /// entries. Add throws if the XML repeats a key.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty) return;

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(s_Item);
                object keyObj = XmlSerializerHelper.ReadItem(s_Key, reader, typeof(TKey));
                TKey key = keyObj != null ? (TKey)keyObj : default(TKey);
                // WriteXml writes no value element for a null value.
                object valueObj = reader.IsStartElement(s_Value) ? XmlSerializerHelper.ReadItem(s_Value, reader, typeof(TValue)) : null;
                TValue value = valueObj != null ? (TValue)valueObj : default(TValue);
                // A null value was written with no value element, so such an entry is logged and
                // dropped here instead of being restored.
                if (keyObj != null && valueObj != null)
                    this.Add(key, value);
                else
                    log.Warn(String.Format("Fail to load item key is '{0}'", keyObj));

                reader.ReadEndElement();
                // MoveToContent skips whitespace so the loop test sees the next item or the
                // closing element.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement(s_Item);
                XmlSerializerHelper.WriteItem(key, s_Key, writer);
                TValue val = this[key];
                if (val != null)
                    XmlSerializerHelper.WriteItem(val, s_Value, writer);
                writer.WriteEndElement();
            }

        }

    }
}
