namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    using System;
    using System.Xml;
    using System.IO;

    /// <summary>
    /// Summary description for <see cref="Options"/>.
    /// </summary>
    public partial class Options : IXmlEnable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Options"/> class.
        /// </summary>
        public Options()
        {
            // The document is created once and kept, so Save appends into this same instance and
            // writes it back to the same file.
            doc = new XmlDocument();
            // All three options default to true; Load only overrides a value when its node exists
            // and parses as a boolean.
            SaveAbsentParametersofData = true;
            SaveAbsentParametersofPersonality = true;
            SaveDefectParameters = true;
        }

        /// <summary>Gets or sets the save absent parametersof personality.</summary>
        public bool SaveAbsentParametersofPersonality { get; set; }

        /// <summary>Gets or sets the save absent parametersof data.</summary>
        public bool SaveAbsentParametersofData { get; set; }

        /// <summary>Gets or sets the save defect parameters.</summary>
        public bool SaveDefectParameters { get; set; }

        #region Values

        /// <summary>
        /// The doc.
        /// </summary>
        private XmlDocument doc;

        /// <summary>
        /// The filename.
        /// </summary>
        private string filename = "Options.xml";

        /// <summary>
        /// Loads this instance.
        /// </summary>
        private void Load()
        {
            // A missing options file is an error here rather than a fallback to the defaults set
            // in the constructor.
            if (!File.Exists(this.filename))
            {
                throw new Exception(string.Format("GMAS Parameters Values file {0} is absent", this.filename));
            }

            doc.Load(this.filename);

            bool parsed;

            // Each option is looked up by element name anywhere in the document, so it is read
            // whether or not it sits under an enclosing root element.
            var rootItem = doc.SelectSingleNode("//SaveAbsentParametersofData");
            if (rootItem != null && bool.TryParse(rootItem.InnerText, out parsed))
            {
                SaveAbsentParametersofData = parsed;
            }

            rootItem = doc.SelectSingleNode("//SaveAbsentParametersofPersonality");
            if (rootItem != null && bool.TryParse(rootItem.InnerText, out parsed))
            {
                SaveAbsentParametersofPersonality = parsed;
            }

            rootItem = doc.SelectSingleNode("//SaveDefectParameters");
            if (rootItem != null && bool.TryParse(rootItem.InnerText, out parsed))
            {
                SaveDefectParameters = parsed;
            }
        }

        /// <summary>
        /// An Options element holding one element per option, with its value as text.
        /// </summary>
        public XmlNode GetXmlNode(XmlDocument document)
        {
            XmlElement options = document.CreateElement("Options");
            AppendOption(document, options, "SaveAbsentParametersofData", SaveAbsentParametersofData);
            AppendOption(document, options, "SaveAbsentParametersofPersonality", SaveAbsentParametersofPersonality);
            AppendOption(document, options, "SaveDefectParameters", SaveDefectParameters);
            return options;
        }

        private static void AppendOption(XmlDocument document, XmlElement options, string name, bool value)
        {
            XmlElement option = document.CreateElement(name);
            option.InnerText = value.ToString();
            options.AppendChild(option);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public void Save()
        {
            // The node from GetXmlNode is appended to the same document each time, so any root
            // element already in the document is removed first.
            if (doc.DocumentElement != null)
            {
                doc.RemoveChild(doc.DocumentElement);
            }

            doc.AppendChild(GetXmlNode(doc));
            doc.Save(filename);
        }
        #endregion
    }
}
