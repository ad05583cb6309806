using System.Collections.Generic;
using System.Xml;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// The Recordvectors
    /// </summary>
    public class RecordVectors
    {
        /// <summary>
        /// Tries to Get the name of the vector.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets the recordvectors values of the Recordvectors.
        /// </summary>
        /// <value>The recorder vectors.</value>
        public Dictionary<string, RecordVector> VectorsList { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVectors" /> class.
        /// </summary>
        /// <param name="name">The name.  values</param>
        public RecordVectors(string name)
        {
            Name = name;
            VectorsList = new Dictionary<string, RecordVector>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVectors" /> class.
        /// </summary>
        public RecordVectors()
        {
            VectorsList = new Dictionary<string, RecordVector>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVectors" /> class.
        /// </summary>
        /// <param name="xmlnode">The Xml List.</param>
        public RecordVectors(XmlNode xmlnode)
            : this(string.Empty)
        {
            // The element name becomes the list name, so Name must be a valid XML element name for
            // ToXml to write it back.
            Name = xmlnode.Name;

            foreach (XmlNode child in xmlnode.ChildNodes)
            {
                // Comment nodes are skipped because they have no attributes and would fail in the
                // RecordVector constructor.
                if (child.Name.Equals("#comment"))
                    continue;
                var rec = new RecordVector(child);

                // Duplicate vector names in the file are ignored; the first one read is kept.
                if (!VectorsList.ContainsKey(rec.Name))
                    VectorsList.Add(rec.Name, rec);
            }
        }

        /// <summary>
        ///  Converts the recordvectors to a XmlNode and adds it to the list, which is edited in the XmlDocument.
        /// </summary>
        /// <param name="xmldocument">The XmlDocument.</param>
        public XmlNode ToXml(XmlDocument xmldocument)
        {
            // The list name is used as the element name, mirroring the XML constructor that reads
            // it back the same way.
            XmlNode recordvectors = xmldocument.CreateNode(XmlNodeType.Element, Name, string.Empty);
            foreach (RecordVector recVector in VectorsList.Values)
            {
                RecordVector vector = recVector;
                XmlNode vectorXmlNode = vector.ToXml(xmldocument);
                recordvectors.AppendChild(vectorXmlNode);
            }

            return recordvectors;
        }

        /// <summary>
        /// Adds the specified record vector.
        /// </summary>
        /// <param name="recordVector">The record vector.</param>
        public void Add(RecordVector recordVector)
        {
            // A vector whose name already exists is silently ignored; the first one added stays.
            if (VectorsList.ContainsKey(recordVector.Name))
                return;

            VectorsList.Add(recordVector.Name, recordVector);
        }
    }
}
