using System.Xml;
using SyreLio.GMASEventLogger.Model.Data;
using SyreLio.Core.XML;

namespace SyreLio.GMASEventLogger.ViewModel.XmlWrapper
{
    /// <summary>
    /// Class EventLoggerXmlWrapper.
    /// </summary>
    public class EventLoggerXmlWrapper : XmlDocumentWrapperEx
    {
        /// <summary>
        /// The root string
        /// </summary>
        public string RootString = "EventLoggerSettings";

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLoggerXmlWrapper" /> class.
        /// </summary>
        /// <param name="path">The XML file path.</param>
        public EventLoggerXmlWrapper(string path)
            : base(path)
        {
        }

        /// <summary>
        /// The root element name comes from RootString. Change it before the document is created or
        /// loaded to use another name.
        /// </summary>
        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement(RootString);
        }
        protected override XmlElement MakeDefault()
        {
            XmlElement xmlRoot = CreateXmlRoot();

            AppendChild(xmlRoot);

            return xmlRoot;
        }

        /// <summary>
        /// A null node is ignored, so callers can pass the result of a lookup that found nothing.
        /// </summary>
        public void AppendComment(XmlNode xmlNode, string data)
        {
            if (xmlNode == null) return;

            var xmlComment = CreateComment(data);
            xmlNode.AppendChild(xmlComment);
        }
    }
}
