/*
 * Saves and restores the layout of floating tool windows as XML through IXmlSerializable. WriteXml
 * puts the opened-tools list inside an OpenedTools element and the closed-tools dictionary inside
 * a ClosedTools element, and each collection writes its own content. ReadXml reads them back in
 * the same order, so the two methods must change together. The FloatingTools list is neither
 * written nor read here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Prism;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Settings.Model
{
    public class ViewSettings : IXmlSerializable
    {
        [XmlIgnore]
        public List<string> FloatingTools { get { return _floatingTools; } set { _floatingTools = value; } }
        [XmlIgnore]
        public ListWithEvents<FloatingToolModel> OpenedFloatingTools { get { return _openedFloatingTools; } private set { _openedFloatingTools = value; } }
        [XmlIgnore]
        public DictionaryWithEvents<string, FloatingToolModel> ClosedFloatingTools { get { return _closedFloatingTools; } private set { _closedFloatingTools = value; } }

        /// <summary>
        /// Floating Tools opened by the user: moved from undocked windows that were opened in xml
        /// </summary>
        private List<string> _floatingTools = new List<string>();
        /// <summary>
        /// OpenedFloatingTools and ClosedFloatingTools expose these instances with private setters,
        /// so callers fill the collections in place, and whatever they hold is what WriteXml
        /// writes.
        /// </summary>
        private ListWithEvents<FloatingToolModel> _openedFloatingTools = new ListWithEvents<FloatingToolModel>();  
        private DictionaryWithEvents<string, FloatingToolModel> _closedFloatingTools = new DictionaryWithEvents<string, FloatingToolModel>();
        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return _openedFloatingTools.GetSchema();
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element has no children: it is consumed and both collections are left as
            // they were.
            var bEmpty = reader.IsEmptyElement;
            reader.Read();
            if (bEmpty)
            {
                return;
            }
            reader.MoveToContent();
            // Any other first child stops reading here, leaving both collections untouched.
            if (reader.LocalName != "OpenedTools")
                return;
            _openedFloatingTools.ReadXml(reader);
            reader.MoveToContent();
            _closedFloatingTools.ReadXml(reader);
            // Consumes the end tag of the enclosing element once both collections have read their
            // parts.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("OpenedTools");
            _openedFloatingTools.WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("ClosedTools");
            _closedFloatingTools.WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }
}
