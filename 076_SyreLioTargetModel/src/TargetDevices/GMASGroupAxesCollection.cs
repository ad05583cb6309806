/*
 * Holds the axis references of one GMAS group keyed by name, reads and writes them as Axis child
 * elements inside a wrapper element, and can renumber NumberAxis into a gapless run starting at 1.
 * ReadXml and WriteXml are the IXmlSerializable pair, and both renumbering methods share one
 * private helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SyreLio.Target.Model.TargetDevices
{
    [Serializable]
    [TypeConverter(typeof(CollectionConverter))]
    public class GMASGroupAxesCollection : Dictionary<string, GMASGroupsReferenceTargetModel>,
        IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            Clear();
            reader.MoveToContent();
            bool isEmptyElement = reader.IsEmptyElement;
            // An empty wrapper such as <Axes/> has no end tag, so the method returns right after
            // consuming it and must not reach ReadEndElement.
            reader.ReadStartElement();
            if (isEmptyElement)
            {
                return;
            }
            while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Axis")
            {
                string name = string.Empty;
                int number = 0;
                try
                {
                    name = reader.GetAttribute("Name");
                    number = int.Parse(reader.GetAttribute("NumberAxis"));
                    if (!string.IsNullOrEmpty(name) && number > 0)
                    {
                        var axis = new GMASGroupsReferenceTargetModel(name) { NumberAxis = number };
                        // A duplicate name makes Add throw; the empty catch drops it so the first
                        // entry wins, as it also does for entries with a missing or unparsable
                        // NumberAxis.
                        Add(name, axis);
                    }
                }
                catch 
                {
                }
                finally
                {
                    reader.Read();
                }
            }
            reader.ReadEndElement();
        }


        public void WriteXml(XmlWriter writer)
        {
            foreach (string key in Keys)
            {
                writer.WriteStartElement("Axis");
                writer.WriteAttributeString("Name", this[key].Name);
                writer.WriteAttributeString("NumberAxis", this[key].NumberAxis.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// This method sort the list and makes the axis numbers continues 
        /// </summary>
        public void SortAndContinuousAxesNumber()
        {
            var list = Values.ToList();
            // sort the list
            list.Sort((p1, p2) => p1.NumberAxis.CompareTo(p2.NumberAxis));
            // continuous the numbers
            FixAxesNumber(list);
        }

        /// <summary>
        /// Continuous the numbers. This imaplemations fixs axis number should in continues ordering.
        /// </summary>
        public void FixAxesNumber()
        {
            // Renumbers in the dictionary's enumeration order without sorting, so the old
            // NumberAxis order is not kept.
            FixAxesNumber(Values.ToList());
        }

        /// <summary>
        /// Continuous the numbers. This imaplemations fixs axis number should in continues ordering.
        /// </summary>
        private void FixAxesNumber(List<GMASGroupsReferenceTargetModel> lst)
        {
            int i = 1;
            foreach (var item in lst)
            {
                // Each assignment raises PropertyChanged on the item.
                item.NumberAxis = i;
                ++i;
            }
        }
    }
}
