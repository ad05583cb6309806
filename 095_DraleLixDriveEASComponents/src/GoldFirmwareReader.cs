/*
 * Loads a firmware package from an XML file whose items sit under a Root element: a version
 * string, three hex-encoded binary images and four PAL sections. The constructor calls
 * AbsReaderXml, which opens the file through AbsReaderXmlWrapper and reads each named item.
 * DataConverter turns the hex text into byte arrays. Each PAL section becomes a SectionPAL, which
 * builds one Pal per entry. Any exception during loading is caught and shows only as LoadComplete
 * being false, so callers must check that flag before trusting the image or section properties.
 */
using System;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    internal class GoldFirmwareReader
    {
        /// <summary>
        /// Static, so the lock in AbsReaderXml serializes loading across every instance, not just
        /// within one reader.
        /// </summary>
        private static object syncReadObj = new object();

        public SectionPAL SectionPalScore { get; private set; }

        public SectionPAL SectionPalA { get; private set; }

        public SectionPAL SectionPalC { get; private set; }

        public SectionPAL SectionPalE { get; private set; }

        public string Version
        {
            get { return _version; }
        }

        public bool LoadComplete { get; private set; }

        private string _path;
        private byte[] _atml;
        private byte[] _dsp;
        private byte[] _dspBoot;
        private string _version;
        
        public GoldFirmwareReader(string absFile)
        {
            // Set to true first and cleared only by the catch below. A load that throws partway
            // keeps whatever fields were already assigned, with this flag false.
            LoadComplete = true;
            _path = absFile;
            try
            {
                AbsReaderXml(absFile);
            }
            catch (Exception e)
            {
                LoadComplete = false;
            }

        }

        public void AbsReaderXml(string absFile)
        {
            lock (syncReadObj)
            {
                var abs = new AbsReaderXmlWrapper(absFile);
                // Version
                abs.Load();
                // GetItem returns an empty string when the element is missing, so Version is never
                // null after a successful Load.
                _version = abs.GetItem("Version");
                // Section0 - DSP BOOT image
                var dataString = abs.GetItem("Section0");
                // Each image field is assigned only when its section text is non-empty. A missing
                // or empty SectionN leaves that field as it was, which is null on a first load.
                if (!string.IsNullOrEmpty(dataString))
                {
                    _dspBoot = DataConverter.ConvertFromHexBinFormatToByteArray(dataString);
                }
                // Section1 - ATML image
                dataString = abs.GetItem("Section1");
                if (!string.IsNullOrEmpty(dataString))
                {
                    _atml = DataConverter.ConvertFromHexBinFormatToByteArray(dataString);
                }
                // Section2 - DSP image
                dataString = abs.GetItem("Section2");
                if (!string.IsNullOrEmpty(dataString))
                {
                    _dsp = DataConverter.ConvertFromHexBinFormatToByteArray(dataString);
                }

                // Each call always produces a SectionPAL object. A section absent from the file
                // gives one with NumberPal 0 and null arrays.
                SectionPalScore = GetSectionPal(abs, "SectionPAL");
                SectionPalA = GetSectionPal(abs, "SectionPALA");
                SectionPalC = GetSectionPal(abs, "SectionPALC");
                SectionPalE = GetSectionPal(abs, "SectionPALD");
            }
        }

        private SectionPAL GetSectionPal(AbsReaderXmlWrapper absXmlWrapper, string section)
        {
            var sectionPal = new SectionPAL();
            sectionPal.FromXml(absXmlWrapper, section);
            return sectionPal;
        }

        public byte[] ATML_FW_DATA
        {
            get { return _atml; }
        }

        public byte[] DSP_FW_DATA
        {
            get { return _dsp; }
        }

        public byte[] DSP_BOOT_DATA
        {
            get { return _dspBoot; }
        }
    }

    /// <summary>
    /// XML wrapper for files whose items are direct children of a Root element. Lookups go by path
    /// under Root.
    /// </summary>
    class AbsReaderXmlWrapper : XmlDocumentWrapperEx
    {
        public AbsReaderXmlWrapper(string path) : base(path)
        {

        }

        protected override System.Xml.XmlElement CreateXmlRoot()
        {
            return CreateElement("Root");
        }

        /// <summary>
        /// Used for a new document: appends the XML header, then an empty Root element, and returns
        /// that root.
        /// </summary>
        protected override System.Xml.XmlElement MakeDefault()
        {
            var xmlHeader = CreateXMLHeader();
            AppendChild(xmlHeader);
            var root = CreateXmlRoot();
            AppendChild(root);
            return root;
        }

        /// <summary>
        /// Adds an element called name under Root, carrying a Directory attribute. Does nothing if
        /// the document has no Root node.
        /// </summary>
        public void AppendItem(string name, string path)
        {

            System.Xml.XmlNode root = SelectSingleNode("Root");

            if (root != null)
            {
                System.Xml.XmlNode item = CreateNode(System.Xml.XmlNodeType.Element, name, null);
                this.AppendAttributeToXMLNode(item, "Directory", path);

                root.AppendChild(item);
            }
        }

        /// <summary>
        /// Tries Root/name first, then the whole path upper-cased, so Section1 also matches
        /// ROOT/SECTION1. Returns the element's inner text, or an empty string when neither path
        /// exists.
        /// </summary>
        public string GetItem(string name)
        {
            string node = "Root/" + name;

            System.Xml.XmlNode item = SelectSingleNode("Root/" + name);

            if (item == null)
            {
                item = SelectSingleNode(node.ToUpper());
                if (item == null) return String.Empty;
            }

            return item.InnerText;
        }

        /// <summary>
        /// Reads the Value attribute of a child of xmlNode through GetAttributeInnerText. A missing
        /// child gives the string "0" rather than null.
        /// </summary>
        public string GetItem(System.Xml.XmlNode xmlNode, string name)
        {
            var node = xmlNode.SelectSingleNode(name);
            if (node == null)
            {
                return "0";
            }

            return GetAttributeInnerText(node, "Value");
        }

        /// <summary>
        /// Sets the Directory attribute on an existing Root child. A missing item is ignored
        /// without error.
        /// </summary>
        public void SetItem(string name, string path)
        {
            System.Xml.XmlNode item = SelectSingleNode("Root/" + name);

            if (item == null) return;

            this.AppendAttributeToXMLNode(item, "Directory", path);
        }
    }

    internal class SectionPAL
    {
        public SectionPAL()
        {
            NumberPal = 0;
        }

        public int NumberPal { get; private set; }

        public string[] DescriptionPALs { get; private set; }

        public Pal[] Pals { get; private set; }

        /// <summary>
        /// Reads NumberofPALs, then pairs DescriptionPAL1..N with PAL1..N in zero-based arrays.
        /// With NumberofPALs 2, DescriptionPAL1 and PAL1 go to index 0, and DescriptionPAL2 and
        /// PAL2 go to index 1. If the section element is missing, nothing is changed.
        /// </summary>
        public void FromXml(AbsReaderXmlWrapper absXmlWrapper, string section)
        {
            var xmlNode = absXmlWrapper.SelectSingleNode("Root/" + section);
            if (xmlNode != null)
            {
                NumberPal = absXmlWrapper.GetNodeValueInt(xmlNode, "NumberofPALs");
                DescriptionPALs = new string[NumberPal];
                Pals = new Pal[NumberPal];
                for (var i = 1; i <= NumberPal; i++)
                {
                    var descriptionPal = absXmlWrapper.GetNodeValue(xmlNode,
                                                                            string.Format("{0}{1}", "DescriptionPAL", i));
                    DescriptionPALs[i - 1] = descriptionPal;

                    var pal = absXmlWrapper.GetNodeValue(xmlNode,
                                                                       string.Format("{0}{1}", "PAL", i));
                    var labView_PAL = new Pal(pal);
                    Pals[i - 1] = labView_PAL;
                }
            }
        }
    }

    /// <summary>
    /// Decodes its hex text to bytes once, in the constructor. Data returns that same array on
    /// every call.
    /// </summary>
    internal class Pal
    {
        private string str;

        private byte[] _data;

        public byte[] Data
        {
            get { return _data; }
        }


        public Pal(string s)
        {
            str = s;
            _data = DataConverter.ConvertFromHexBinFormatToByteArray(str);
        }
    }
}
