/*
 * Loads binary images and parameter blocks from files into byte arrays, and models CAN frames and
 * object descriptors. AbsReader opens an XML document through AbsReaderXmlWrapper and decodes the
 * hex text of three numbered sections with ConvertFromHexBinFormatToByteArray. It also builds four
 * SectionPAL blocks, and their Pal entries are decoded by the same routine. ParametersReader picks
 * a marker-text parse or a streaming XML parse by file extension. CAN_RAW_REC turns a received
 * record into a CAN_OBJECT, whose static helpers read and write CANopen-style COB-ID fields and
 * bit fields inside the data bytes.
 */
using System;
using System.IO;
using System.Xml;

using SyreLio.Core;
using SyreLio.Core.XML;
using SyreLio.Core.Base.Strings;
using System.Xml.Linq;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Reads the whole document once in the constructor. Afterwards callers only read properties,
    /// and they check LoadComplete first, because a failed load leaves some or all sections null.
    /// </summary>
    public class AbsReader
    {
        /// <summary>
        /// Kept from the constructor argument but not read again inside this class.
        /// </summary>
        private string _path;

        //Sections
        private byte[] _atml;       //Section1 - DSP ATML Image
        /// <summary>
        /// Null when Section2 is missing or empty; filled by AbsReaderXml.
        /// </summary>
        private byte[] _dsp;        //Section2 - DSP FW
        /// <summary>
        /// Null when Section0 is missing or empty, like the other two sections.
        /// </summary>
        private byte[] _dspBoot;    //Section0 - DSP Boot

        /// <summary>
        /// Inner text of the Version element, or an empty string when that element is absent,
        /// because GetItem returns string.Empty for missing nodes.
        /// </summary>
        private string _version;

        /// <summary>
        /// Built from the SectionPAL element. Like the A, C and D blocks, it is never null after a
        /// successful load, because GetSectionPal always returns an instance.
        /// </summary>
        public SectionPAL SectionPalScore { get; private set; }
        public SectionPAL SectionPalA { get; private set; }
        public SectionPAL SectionPalC { get; private set; }
        public SectionPAL SectionPalD { get; private set; }
        public string Version
        {
            get { return _version; }
        }
        /// <summary>
        /// Starts true in the constructor and becomes false only when AbsReaderXml throws, so it
        /// tells whether every step of the load finished.
        /// </summary>
        public bool LoadComplete { get; private set; }

        /// <summary>
        /// Decodes two text characters per output byte, e.g. "1AFF" gives { 0x1A, 0xFF }. An
        /// odd-length input drops its last character because the length is halved with integer
        /// division. An empty string yields an empty array. Convert.ToByte throws OverflowException
        /// for any parsed value outside 0 to 255.
        /// </summary>
        public static byte[] ConvertFromHexBinFormatToByteArray(string sHexBinData)
        {
            byte[] bytesHex = new byte[sHexBinData.Length / 2];
            int nLenHex = sHexBinData.Length;
            for (int i = 0; i < (sHexBinData.Length / 2); i++)
            {
                // Pair i starts at character 2*i, so output byte i always comes from characters
                // 2*i and 2*i+1.
                string strByte = sHexBinData.Substring(i * 2, 2);
                Int16 byteVal = StringHelper.ParseHexInt16(strByte);
                bytesHex[i] = Convert.ToByte(byteVal);
            }
            return (bytesHex);
        }

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="absFile">Abs file to open</param>
        public AbsReader(string absFile)
        {
            // Set before the load so that a normal return leaves it true; only the catch below
            // clears it.
            LoadComplete = true;
            _path = absFile;
            // Any exception from loading or decoding is caught here rather than leaving the
            // constructor. Fields assigned before the failure keep their values, so a partial load
            // is possible.
            try
            {
                // Load ABSx.xml: extract and load sections
                AbsReaderXml(absFile);
            }
            catch (Exception e)
            {
                // Marks the reader as failed; the exception itself is discarded.
                LoadComplete = false;
            }

        }

        /// <summary>
        /// Public, so it can also be called again on an existing reader. Each call overwrites the
        /// version and the PAL blocks. It only overwrites a byte section when that section has
        /// text, so an older section array survives a later file that lacks it.
        /// </summary>
        public void AbsReaderXml(string absFile)
        {
            // Load must run before any GetItem call, since every lookup queries the loaded
            // document.
            AbsReaderXmlWrapper xmlDoc = new AbsReaderXmlWrapper(absFile);
            xmlDoc.Load();

            string strHex;
            _version = xmlDoc.GetItem("Version");

            #region DSPBOOT

            //I1: extract data
            strHex = xmlDoc.GetItem("Section0");
            // Skipping empty text leaves the field null instead of a zero-length array, so callers
            // can tell "absent" from "present".
            if (!string.IsNullOrEmpty(strHex))
            {
                _dspBoot = ConvertFromHexBinFormatToByteArray(strHex);
            }

            #endregion

            #region ATML
            //I2: extract data
            strHex = xmlDoc.GetItem("Section1");
            if (!string.IsNullOrEmpty(strHex))
            {
                _atml = ConvertFromHexBinFormatToByteArray(strHex);
            }
            #endregion

            #region DSP_FW
            //I2: extract data
            strHex = xmlDoc.GetItem("Section2");
            if (!string.IsNullOrEmpty(strHex))
            {
                _dsp = ConvertFromHexBinFormatToByteArray(strHex);
            }
            #endregion

            // The four PAL lookups share one helper and differ only in the element name under
            // Root.
            SectionPalScore = GetSectionPal(xmlDoc, "SectionPAL");

            SectionPalA = GetSectionPal(xmlDoc, "SectionPALA");

            SectionPalC = GetSectionPal(xmlDoc, "SectionPALC");

            SectionPalD = GetSectionPal(xmlDoc, "SectionPALD");

        }

        /// <summary>
        /// Always returns a new SectionPAL. If the named element is missing, FromXml leaves
        /// NumberPal at 0 and both arrays null.
        /// </summary>
        private SectionPAL GetSectionPal(AbsReaderXmlWrapper absXmlWrapper, string section)
        {
            SectionPAL sectionPal = new SectionPAL();
            sectionPal.FromXml(absXmlWrapper, section);
            return sectionPal;
        }

        //extract from XML file

        public byte[] ATML_FW_DATA
        {
            // Returns the stored array itself, so changes a caller makes to it are seen by every
            // later reader of this property.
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
    /// Parses everything in the constructor, choosing the parse by file extension. With an
    /// unrecognised extension every field keeps its default: null Parameters, null Version, zero
    /// Checksum and zero length.
    /// </summary>
    public class ParametersReader
    {
        private string _path;
        private byte[] _parameters;
        private string _version;
        /// <summary>
        /// In DAT format this is computed from the decoded bytes. In XML format it is copied from
        /// the CHECKSUM element and is not checked against the data.
        /// </summary>
        private ushort _checksum;
        /// <summary>
        /// In DAT format this equals the decoded array length. In XML format it comes from
        /// DATA_LENGTH and can differ from Parameters.Length.
        /// </summary>
        private uint _length;

        private PARAMETERS_FORMAT _format;

        public string Version
        {
            get { return _version; }
        }
        public ushort Checksum
        {
            get { return _checksum; }
        }
        public uint ParametersLength
        {
            get { return _length; }
        }
        public byte[] Parameters
        {
            get { return _parameters; }
        }

        public ParametersReader(string path)
        {
            _path = path;
            _parameters = null;

            _format = PARAMETERS_FORMAT.NOT_DEFINED;

            _path = path;
            // The comparisons below match only all-lower or all-upper case, so ".Xml" or ".Dat"
            // leave the format NOT_DEFINED.
            string myext = Path.GetExtension(_path);
            if (myext == ".xml" || myext == ".XML")
                _format = PARAMETERS_FORMAT.XML;
            // Image extensions are also read with the XML parser, because they map to the same
            // format value.
            if (myext == ".img" || myext == ".IMG" || myext == ".simg" || myext == ".SIMG" || myext == ".gimg" || myext == ".GIMG")
                _format = PARAMETERS_FORMAT.XML;
            if (myext == ".dat" || myext == ".DAT")
                _format = PARAMETERS_FORMAT.DAT;

            // NOT_DEFINED does no parsing, so no file is opened in that case.
            switch (_format)
            {
                case PARAMETERS_FORMAT.NOT_DEFINED:
                    break;
                case PARAMETERS_FORMAT.XML:
                    InitParamsXML();
                    break;
                case PARAMETERS_FORMAT.DAT:
                    InitParamsDAT();
                    break;
            }
        }

        /// <summary>
        /// Reads the whole file as text and takes the content between fixed start and end markers.
        /// The version and the hex parameter block are each taken only when their start marker is
        /// found; otherwise those fields stay unset.
        /// </summary>
        private bool InitParamsDAT()
        {
            TextReader myReader = new StreamReader(_path);

            string str = String.Empty;
            int p1, p2;

            p1 = p2 = -1;

            // The whole file is held in memory, so both markers are searched in one string.
            str = myReader.ReadToEnd();

            myReader.Close();

            string strver = "<LOAD_VERSION_STRING>";
            string endStrver = "<end_LOAD_VERSION_STRING>";

            string Params = "<Params>";
            string endParams = "end_Params>";

            p1 = str.IndexOf(strver);
            if (p1 != -1)
            {
                p2 = str.IndexOf(endStrver);
                // The substring starts just after the opening marker and runs up to the closing
                // marker. For example, with the opening marker at 0 (length 21) and the closing
                // one at 26, it takes the 5 characters at 21 to 25.
                _version = str.Substring(p1 + strver.Length, p2 - (p1 + strver.Length));
            }

            //Parameters extraction
            p1 = p2 = -1;
            p1 = str.IndexOf(Params);
            if (p1 != -1)
            {
                p2 = str.IndexOf(endParams);
                string param = str.Substring(p1 + Params.Length, p2 - (p1 + Params.Length));

                // The text between the parameter markers is decoded as two characters per byte.
                // Length and checksum are then derived from the result, so all three fields stay
                // consistent with each other.
                _parameters = AbsReader.ConvertFromHexBinFormatToByteArray(str.Substring(p1 + Params.Length, p2 - (p1 + Params.Length)));
                _length = (uint)_parameters.Length;
                _checksum = DataConverter.CalcCheckSum(_parameters, _length);
            }

            p1 = p2 = -1;

            return true;
        }

        /// <summary>
        /// Streams the file node by node instead of loading a DOM. For each element named VERSION,
        /// DATA_LENGTH, CHECKSUM or DATA, it advances one node and takes that node's Value, which
        /// is the element's text. The elements can appear in any order and at any depth; other
        /// elements are ignored.
        /// </summary>
        private bool InitParamsXML()
        {
            XmlReader reader = System.Xml.XmlReader.Create(new StreamReader(_path));
            reader.MoveToContent();

            XmlNodeType nType;

            string parsed = "";
            while (reader.Read())
            {
                nType = reader.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    parsed = reader.Name;

                    switch (parsed)
                    {
                        case "VERSION":
                            // Moves from the start tag to its text child. An element with no text
                            // would give the value of whatever node follows instead.
                            reader.Read();
                            _version = reader.Value;
                            break;
                        case "DATA_LENGTH":
                            reader.Read();
                            _length = StringHelper.ParseUint32(reader.Value);
                            break;
                        case "CHECKSUM":
                            reader.Read();
                            _checksum = StringHelper.ParseUint16(reader.Value);
                            break;
                        case "DATA":
                            reader.Read();
                            // Uses DataConverter's converter here, whereas the DAT path uses
                            // AbsReader's. Both are handed the hex text of the element.
                            _parameters = DataConverter.ConvertFromHexBinFormatToByteArray(reader.Value);
                            break;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Gives AbsReader and SectionPAL access to a document whose entries sit directly under a
    /// "Root" element.
    /// </summary>
    public class AbsReaderXmlWrapper : XmlDocumentWrapperEx
    {

        public AbsReaderXmlWrapper(string path)
            : base(path)
        {
        }

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement("Root");
        }

        /// <summary>
        /// Builds an empty document: an XML declaration followed by an empty Root element, which is
        /// returned so callers can add children.
        /// </summary>
        protected override XmlElement MakeDefault()
        {
            XmlProcessingInstruction xmlHeader = CreateXMLHeader();
            AppendChild(xmlHeader);
            XmlElement root = CreateXmlRoot();
            AppendChild(root);

            return root;
        }

        /// <summary>
        /// Adds a child element carrying a Directory attribute. It silently does nothing when the
        /// document has no Root element.
        /// </summary>
        public void AppendItem(string name, string path)
        {
            XmlNode root = SelectSingleNode("Root");
            if (root != null)
            {
                XmlNode node = CreateNode(XmlNodeType.Element, name, null);
                AppendAttributeToXMLNode(node, "Directory", path);
                root.AppendChild(node);
            }
        }

        /// <summary>
        /// Looks up "Root/name" first, then the same path in upper case, e.g. "ROOT/SECTION0". This
        /// lets both spellings of a file be read. Returns the element's inner text, or an empty
        /// string when neither path matches, which AbsReaderXml treats as an absent section.
        /// </summary>
        public string GetItem(string name)
        {
            string strName = "Root/" + name;
            XmlNode item = SelectSingleNode("Root/" + name);
            if (item == null)
            {
                item = SelectSingleNode(strName.ToUpper());
                if (item == null)
                    return string.Empty;
            }

            return item.InnerText;
        }

        /// <summary>
        /// Searches relative to the given node and reads the Value attribute. A missing child
        /// returns the text "0" rather than an empty string, so numeric parsing of the result still
        /// succeeds.
        /// </summary>
        public string GetItem(XmlNode xmlNode, string name)
        {
            XmlNode item = xmlNode.SelectSingleNode(name);
            if (item == null)
                return ("0");

            return item.GetAttributeInnerText("Value");
        }

        /// <summary>
        /// Updates only an existing item; a missing one is not created.
        /// </summary>
        public void SetItem(string name, string path)
        {
            XmlNode item = SelectSingleNode("Root/" + name);

            if (item == null)
                return;

            AppendAttributeToXMLNode(item, "Directory", path);
        }
    }

    /// <summary>
    /// Section 4 - PAL
    /// </summary>
    public class SectionPAL
    {
        // number of pal
        public int NumberPal { get; private set; }

        //description of pal for gui
        public string[] DescriptionPALs { get; private set; }

        //pal string
        public Pal[] Pals { get; private set; }

        /// <summary>
        /// NumberPal starts at 0 and stays 0 if FromXml finds no section element. In that case both
        /// arrays remain null.
        /// </summary>
        public SectionPAL()
        {
            NumberPal = 0;
        }

        /// <summary>
        /// Element names are 1-based while the arrays are 0-based. For NumberofPALs = 2 it reads
        /// DescriptionPAL1 and PAL1 into slot 0, and DescriptionPAL2 and PAL2 into slot 1. Each PAL
        /// text is decoded into bytes through the Pal constructor.
        /// </summary>
        public void FromXml(AbsReaderXmlWrapper absXmlWrapper, string section)
        {
            /*
            <Root><Section0></Section0><Section1></Section1><Section2></Section2><SectionPAL><DescriptionPAL1></DescriptionPAL1>
                <PAL1></PAL1><NumberofPALs>0</NumberofPALs></SectionPAL></Root>
             */
            XmlNode secPAL = absXmlWrapper.SelectSingleNode("Root/" + section);
            if (secPAL != null)
            {
                // The count read here sizes both arrays, so the numbered elements must exist up to
                // this count.
                NumberPal = secPAL.GetNodeValueInt("NumberofPALs");
                DescriptionPALs = new string[NumberPal];
                Pals = new Pal[NumberPal];

                for (int i = 1; i <= NumberPal; i++)
                {
                    string descPal = secPAL.GetNodeValue("DescriptionPAL" + i);
                    DescriptionPALs[i - 1] = descPal;
                    string strPal = secPAL.GetNodeValue("PAL" + i);
                    Pal pPal = new Pal(strPal);
                    Pals[i - 1] = pPal;
                }
            }
        }
    }

    /// <summary>
    /// Pal: string
    /// </summary>
    public class Pal
    {
        /// <summary>
        /// Keeps the hex text the bytes were decoded from, although only Data is exposed.
        /// </summary>
        private string str;
        private Byte[] _data;
        public Byte[] Data
        {
            get { return _data; }
        }
        /// <summary>
        /// Decodes at construction, so decoding errors surface while the owning SectionPAL is being
        /// read. For AbsReader that means LoadComplete becomes false.
        /// </summary>
        public Pal(string s)
        {
            str = s;
            _data = AbsReader.ConvertFromHexBinFormatToByteArray(str);
        }
    }

    public class PARAMHEADER
    {
        public UInt16 length;
        public UInt16 real_cs;
        public UInt16 cs;

        /// <summary>
        /// Serialises the three 16-bit fields into 6 bytes in declaration order: length at 0 to 1,
        /// real_cs at 2 to 3, cs at 4 to 5. Each field keeps the byte order of BitConverter, which
        /// is little-endian on common platforms.
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[] u16val = null;
            byte[] headerByteArr = new byte[6];

            u16val = BitConverter.GetBytes(this.length);
            headerByteArr[0] = u16val[0];
            headerByteArr[1] = u16val[1];

            u16val = null;
            u16val = BitConverter.GetBytes(this.real_cs);
            headerByteArr[2] = u16val[0];
            headerByteArr[3] = u16val[1];

            u16val = null;
            u16val = BitConverter.GetBytes(this.cs);
            headerByteArr[4] = u16val[0];
            headerByteArr[5] = u16val[1];
            u16val = null;
            return (headerByteArr);
        }
    }

    public struct PARAMHEADER_STRUCT
    {
        public UInt16 length;
        public UInt16 real_cs;
        public UInt16 cs;
        /// <summary>
        /// Returns the 6 bytes taken by three UInt16 fields, matching the array written by
        /// PARAMHEADER.ToByteArray.
        /// </summary>
        public static UInt32 Size()
        {
            return 6;
        }
    }

    /// <summary>
    /// Holds a received record: header words plus up to 8 payload bytes. CanObject turns it into a
    /// CAN_OBJECT.
    /// </summary>
    public class CAN_RAW_REC
    {
        public ushort usFunctionID;
        public ushort usNumerator;
        public ushort usDatasize;
        private ushort usPadding;
        public ushort usStatus;
        public Int16 usErrorid;
        public ushort usCOB_ID;
        public byte can_data_length;
        private byte[] data;

        public UInt16 Padding
        {
            set
            {
                usPadding = value;
            }
            get
            {
                return usPadding;
            }
        }

        /// <summary>
        /// The setter always makes an 8-byte zeroed buffer and copies the first can_data_length
        /// bytes. can_data_length must therefore be set first, must be at most 8, and the given
        /// array must hold that many bytes. The constructor keeps this order.
        /// </summary>
        public byte[] CanData
        {
            set
            {

                byte[] CANDATA = value;
                data = new byte[8];
                data.Initialize();

                for (int i = 0; i < can_data_length; i++)
                {
                    data[i] = CANDATA[i];
                }
            }
            get
            {
                return (data);
            }
        }

        /// <summary>
        /// Creates a new CAN_OBJECT on every read, copying can_data_length bytes. Changes to the
        /// returned object do not affect this record.
        /// </summary>
        public CAN_OBJECT CanObject
        {
            get
            {
                return new CAN_OBJECT(usCOB_ID, can_data_length, CanData);
            }
        }
        public CAN_RAW_REC(ushort FunctionID, ushort Numerator, ushort Datasize, ushort padding, ushort Status,
                            Int16 Errorid, ushort COB_ID, byte data_length, byte[] data)
        {
            usFunctionID = FunctionID;
            usNumerator = Numerator;
            usDatasize = Datasize;
            this.Padding = padding;
            usStatus = Status;
            usErrorid = Errorid;
            usCOB_ID = COB_ID;
            can_data_length = data_length;
            // Must come after can_data_length is assigned, because the CanData setter copies
            // exactly that many bytes.
            CanData = data;
        }
        public CAN_RAW_REC()
        {

        }
    }

    /// <summary>
    /// A CAN frame: an identifier and a data buffer. Most static helpers treat Data[0] as a command
    /// byte, Data[1] to Data[3] as index fields, and Data[4] to Data[7] as a 32-bit payload. Those
    /// helpers expect an 8-byte buffer.
    /// </summary>
    public class CAN_OBJECT
    {
        private UInt16 _COB_ID;
        private UInt16 _length;
        private byte[] _data;

        public UInt16 COB_ID
        {
            get { return _COB_ID; }
            protected set { _COB_ID = value; }
        }
        public byte Length
        {
            get { return (byte)_length; }
            // Setting the length replaces the buffer with a zeroed one of that size, so any
            // earlier data is lost.
            protected set { _length = value; _data = new byte[_length]; _data.Initialize(); }
        }
        public byte[] Data
        {
            get { return _data; }
        }
        /// <summary>
        /// Resets to an 8-byte zeroed buffer but leaves _length unchanged.
        /// </summary>
        public void ClearData()
        {
            _data = new byte[8];
            _data.Initialize();
        }

        /// <summary>
        /// The node ID is the low 7 bits of the COB-ID, e.g. 0x581 &amp; 0x7F gives 0x01.
        /// </summary>
        public static byte GetNodeID(CAN_OBJECT obj)
        {
            return (byte)(obj.COB_ID & 0x007f);//lower 7 bits
        }

        /// <summary>
        /// Masks bits 7 to 10, the CANopen function code, keeping its position. For 0x581 this
        /// gives 0x580, which GetCOBTypeDescription maps to "TxSDO".
        /// </summary>
        public static int GetCOBType(CAN_OBJECT obj)
        {
            return (obj.COB_ID & 0x0780);
        }

        public static int GetCOBType(can_object_data obj)
        {
            return (obj.cob_id & 0x0780);
        }

        /// <summary>
        /// Translate the COB_ID to Human Readable description
        /// </summary>
        /// <param name="obj">The CAN_OBJECT</param>
        /// <returns>String with the Translated description</returns>
        public static string GetCOBTypeDescription(CAN_OBJECT obj)
        {
            int cob_type = GetCOBType(obj);
            // Any code not in this table is shown in hex, e.g. 0x680 becomes "0x680".
            switch (cob_type)
            {
                case 0x00:
                    return ("NMT");
                case 0x80:
                    return ("Sync");
                case 0x100:
                    return ("Time Stamp");
                case 0x180:
                    return ("TxPDO1");
                case 0x200:
                    return ("RxPDO1");
                case 0x280:
                    return ("TxPDO2");
                case 0x300:
                    return ("RxPDO2");
                case 0x380:
                    return ("TxPDO3");
                case 0x400:
                    return ("RxPDO3");
                case 0x480:
                    return ("TxPDO4");
                case 0x500:
                    return ("RxPDO4");
                case 0x580:
                    return ("TxSDO");
                case 0x600:
                    return ("RxSDO");
                case 0x700:
                    return ("Node Guarding");
                default:
                    return (string.Format("0x{0:X}", cob_type));
            }
        }

        public static byte GetNodeID(UInt16 val)
        {
            return (byte)(val & 0x007f);
        }
        public static byte GetNodeID(can_object_data obj_data)
        {
            return (byte)(obj_data.cob_id & 0x007f);
        }
        public static byte GetCOBType(UInt16 val)
        {
            return (byte)(val & 0x0780);
        }
        /// <summary>
        /// The BitArray covers all data bytes with bit 0 as the lowest bit of Data[0]. Bits 7, 6
        /// and 5 equal to 1, 0 and 0 mean the top three bits of Data[0] hold 4, the CANopen abort
        /// code. For example, Data[0] = 0x80 gives true.
        /// </summary>
        public static bool SDOAbort(CAN_OBJECT obj)
        {
            System.Collections.BitArray ArrBits = new System.Collections.BitArray(obj.Data);

            if ((ArrBits.Get(7) == true) && (ArrBits.Get(6) == false) && (ArrBits.Get(5) == false))
                return true;

            return false;
        }
        /// <summary>
        /// Expedited or Segmented
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsExpeditedUpload(CAN_OBJECT obj)
        {
            System.Collections.BitArray ArrBits = new System.Collections.BitArray(obj.Data);
            return ArrBits.Get(1);
        }
        //checl if data == NULL
        public static bool IsNullExpededData(CAN_OBJECT obj)
        {
            if ((obj.Data[4] == 0) && (obj.Data[5] == 0) && (obj.Data[6] == 0) && (obj.Data[7] == 0))
                return true;
            return false;
        }
        //for segmentied 
        public static bool IsSegmentedUpload(CAN_OBJECT obj)
        {
            System.Collections.BitArray ArrBits = new System.Collections.BitArray(obj.Data);
            return !(ArrBits.Get(1));
        }
        //convert full equal to client ccs
        public static void SetCommand(byte cmd, ref CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrCommand = new System.Collections.BitArray(new byte[] { cmd }); //the ccs
            byte[] byte_data = new byte[1];
            byte_data[0] = obj.Data[0];
            System.Collections.BitArray bArrData = new System.Collections.BitArray(byte_data);
            int i = 0;
            for (i = 0; i < 3; i++)
            {
                bArrData.Set(i + 5, bArrCommand.Get(i));
            }
            bArrData.CopyTo(byte_data, 0);
            obj.Data[0] = byte_data[0];
        }
        /// <summary>
        /// Puts the low two bits of val into bits 2 and 3 of Data[0]. For example, val = 3 sets
        /// both, adding 0x0C. CopyTo writes back only Data[0], because the BitArray holds one byte.
        /// </summary>
        public static void SetValid(byte val, ref CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrVal = new System.Collections.BitArray(new byte[] { val });

            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            int i = 0;

            for (i = 0; i < 2; i++)
            {
                bArrData.Set(i + 2, bArrVal.Get(i));
            }
            bArrData.CopyTo(obj.Data, 0);
        }

        /// <summary>
        /// Same pattern as SetValid but with three bits of val at bits 1 to 3, the segmented
        /// layout. GetValidCount reads this field back.
        /// </summary>
        public static void SetSegmentedValid(byte val, ref CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrVal = new System.Collections.BitArray(new byte[] { val });

            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            int i = 0;

            for (i = 0; i < 3; i++)
            {
                bArrData.Set(i + 1, bArrVal.Get(i));
            }
            bArrData.CopyTo(obj.Data, 0);
        }
        //1 - unsegmented, 0 - segmented
        public static void SetTransferType(Boolean val, ref CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            bArrData.Set(1, val);
            bArrData.CopyTo(obj.Data, 0);
        }
        //1 - specify size, 0 - not
        public static void SetSize(Boolean val, ref CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            bArrData.Set(0, val);
            bArrData.CopyTo(obj.Data, 0);
        }
        /// <summary>
        /// Writes the 16-bit index into Data[1] and Data[2] in BitConverter byte order, low byte
        /// first on little-endian platforms. For example, 0x1018 gives 0x18 then 0x10.
        /// </summary>
        public static void SetIndex(Int16 index, ref CAN_OBJECT obj)
        {
            byte[] byt_arr = BitConverter.GetBytes(index);
            obj.Data[1] = byt_arr[0];
            obj.Data[2] = byt_arr[1];
        }
        public static void SetSubIndex(byte Subindex, ref CAN_OBJECT obj)
        {
            obj.Data[3] = Subindex;
        }
        /// <summary>
        /// Copies starting at Data[1]. The buffer has 8 bytes, so at most 7 bytes fit.
        /// </summary>
        public static void SetSegmentedData(byte[] data, ref CAN_OBJECT obj)
        {
            for (int i = 0; i < data.Length; i++)
            {
                obj.Data[1 + i] = data[i];
            }
        }
        //set data
        public static void SetExpededData(byte[] data, ref CAN_OBJECT obj)
        {
            for (int i = 0; i < data.Length; i++)
            {
                obj.Data[4 + i] = data[i];
            }
        }
        //set data
        public static void SetExpededData(int val, ref CAN_OBJECT obj)
        {
            byte[] byt_arr = BitConverter.GetBytes(val);
            for (int i = 0; i < byt_arr.Length; i++)
            {
                obj.Data[4 + i] = byt_arr[i];
            }
        }
        //0 or 1
        public static void SetToggle(ref CAN_OBJECT obj, bool value)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            bArrData.Set(4, value);
            bArrData.CopyTo(obj.Data, 0);
        }
        public static bool GetToggle(CAN_OBJECT obj)
        {
            System.Collections.BitArray bArr = new System.Collections.BitArray(obj.Data);
            return (bArr.Get(4));
        }
        /// <summary>
        /// Rebuilds bits 1 to 3 of Data[0] into a number from 0 to 7. For example, Data[0] = 0x0C
        /// (bits 2 and 3 set) gives 6.
        /// </summary>
        public static byte GetValidCount(CAN_OBJECT obj)
        {
            byte[] byt_arr = new byte[1];

            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            System.Collections.BitArray bArrVal = new System.Collections.BitArray(3);
            bArrVal.Set(0, bArrData.Get(1));
            bArrVal.Set(1, bArrData.Get(2));
            bArrVal.Set(2, bArrData.Get(3));
            bArrVal.CopyTo(byt_arr, 0);
            return (byt_arr[0]);
        }
        public static void SetCompleted(ref CAN_OBJECT obj, bool val)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[0] });
            bArrData.Set(0, val);
            bArrData.CopyTo(obj.Data, 0);
        }

        public static bool IsUploadCompleted(CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(obj.Data);
            return (bArrData.Get(0));
        }

        /// <summary>
        /// Combines Data[2] and Data[3] into a UInt16 in BitConverter byte order. For example, 0x10
        /// and 0x00 give 16 on little-endian platforms.
        /// </summary>
        public static UInt16 GetRecordLength(CAN_OBJECT obj)
        {
            return BitConverter.ToUInt16(new byte[] { obj.Data[2], obj.Data[3] }, 0);
        }

        /// <summary>
        /// Interprets Data[4] to Data[7] as a 32-bit float; the name says double but the result is
        /// a single-precision float.
        /// </summary>
        public static float GetDoubleRecordFactor(CAN_OBJECT obj)
        {
            byte[] byt_arr = new byte[4];
            byt_arr[0] = obj.Data[4];
            byt_arr[1] = obj.Data[5];
            byt_arr[2] = obj.Data[6];
            byt_arr[3] = obj.Data[7];
            float fVal = BitConverter.ToSingle(byt_arr, 0);
            return BitConverter.ToSingle(byt_arr, 0);
        }
        //the 4th bytes
        public static int GetIntRecordFactor(CAN_OBJECT obj)
        {
            System.Collections.BitArray bArr = new System.Collections.BitArray(new byte[] { obj.Data[4], obj.Data[5], obj.Data[6], obj.Data[7] });
            int[] ArrVal = new int[1];
            ArrVal.Initialize();
            bArr.CopyTo(ArrVal, 0);
            return (ArrVal[0]);
        }
        /// <summary>
        /// Reads the same four bytes as GetIntRecordFactor, but through BitConverter and in machine
        /// byte order.
        /// </summary>
        public static int GetErrorCode(CAN_OBJECT obj)
        {
            return (BitConverter.ToInt32(obj.Data, 4));
        }

        /// <summary>
        /// Returns the low nibble of Data[1], 0 to 15. For example, Data[1] = 0xA7 gives 7.
        /// </summary>
        public static int GetTimeMultiPlier(CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[1] });
            System.Collections.BitArray bArrVal = new System.Collections.BitArray(4);
            bArrVal.SetAll(false);
            bArrVal.Set(0, bArrData.Get(0));
            bArrVal.Set(1, bArrData.Get(1));
            bArrVal.Set(2, bArrData.Get(2));
            bArrVal.Set(3, bArrData.Get(3));
            int[] val = new int[1];
            val[0] = 0;
            bArrVal.CopyTo(val, 0);
            return (val[0]);
        }

        /// <summary>
        /// Returns bits 4 and 5 of Data[1] as 0 to 3. For example, Data[1] = 0xA7 gives 2.
        /// </summary>
        public static int GetVarType(CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[1] });
            System.Collections.BitArray bArrVal = new System.Collections.BitArray(2);
            bArrVal.SetAll(false);
            bArrVal.Set(0, bArrData.Get(4));
            bArrVal.Set(1, bArrData.Get(5));
            int[] val = new int[1];
            val[0] = 0;
            bArrVal.CopyTo(val, 0);
            return (val[0]);
        }

        /// <summary>
        /// Returns the top two bits of Data[1] as 0 to 3. For example, Data[1] = 0xA7 gives 2.
        /// </summary>
        public static int GetDataRepresent(CAN_OBJECT obj)
        {
            System.Collections.BitArray bArrData = new System.Collections.BitArray(new byte[] { obj.Data[1] });
            System.Collections.BitArray bArrVal = new System.Collections.BitArray(2);
            bArrVal.SetAll(false);
            bArrVal.Set(0, bArrData.Get(6));
            bArrVal.Set(1, bArrData.Get(7));
            int[] val = new int[1];
            val[0] = 0;
            bArrVal.CopyTo(val, 0);
            return (val[0]);
        }

        /// <summary>
        /// The copy has exactly Length bytes. It is independent of this object's buffer, so later
        /// changes do not carry over.
        /// </summary>
        public static can_object_data GetDataObject(CAN_OBJECT obj)
        {
            can_object_data _out;
            _out = new can_object_data();
            _out.cob_id = obj.COB_ID;
            _out.length = obj.Length;
            _out.can_data = new byte[_out.length];
            _out.can_data.Initialize();

            for (int i = 0; i < _out.can_data.Length; i++)
            {
                _out.can_data[i] = obj.Data[i];
            }
            return (_out);
        }

        //CTOR
        public CAN_OBJECT(UInt16 id, UInt16 length, byte[] data)
        {
            COB_ID = id;
            _length = length;
            _data = new byte[length];
            _data.Initialize();

            for (int i = 0; i < _data.Length; i++)
            {
                _data[i] = data[i];
            }
        }
        /// <summary>
        /// Always allocates 8 bytes but copies only length bytes, so the remaining bytes stay zero.
        /// </summary>
        public CAN_OBJECT(can_object_data cObjData)
        {
            COB_ID = cObjData.cob_id;
            _length = cObjData.length;
            _data = new byte[8];
            _data.Initialize();
            for (int i = 0; i < _length; i++)
            {
                _data[i] = cObjData.can_data[i];
            }
        }

        /// <summary>
        /// All-zero identifier and an 8-byte zeroed buffer, ready for the Set helpers.
        /// </summary>
        public static CAN_OBJECT CreateEmpty()
        {
            byte[] arr = new byte[8];
            arr.Initialize();
            return new CAN_OBJECT(0, 8, arr);
        }

        /// <summary>
        /// Setting Length already makes an 8-byte zeroed buffer; ClearData then replaces it with
        /// another one of the same size.
        /// </summary>
        public static void Clear(ref CAN_OBJECT obj)
        {
            obj.COB_ID = 0x0000;
            obj.Length = 8;
            obj.ClearData();
        }
    }

    /// <summary>
    /// Describes one addressable object by index and subindex, with a name, access mode, data type
    /// and signature text. Only Access and SubIndex can change after construction.
    /// </summary>
    public class DATA_OBJECT
    {
        private string _name;
        private DATA_OBJECT_ACCESS _access;
        private DATA_OBJECT_TYPE _type;
        private int _index;
        private int _subIndex;
        private string _signature;

        public string Name
        {
            get { return _name; }
        }
        public DATA_OBJECT_ACCESS Access
        {
            get { return _access; }
            set { _access = value; }
        }
        public DATA_OBJECT_TYPE Type
        {
            get { return _type; }
        }
        public int Index
        {
            get { return _index; }
        }
        public int SubIndex
        {
            get { return _subIndex; }
            set { _subIndex = value; }
        }
        public string Signature
        {
            get { return _signature; }
        }
        public DATA_OBJECT(string name, DATA_OBJECT_ACCESS access, DATA_OBJECT_TYPE type, int index, int subindex, string signature)
        {
            _name = name;
            _access = access;
            _type = type;
            _index = index;
            _subIndex = subindex;
            _signature = signature;
        }

        /// <summary>
        /// Defaults for an object known only by its address: empty name and signature, OS_COMMAND
        /// access and VisibleString type.
        /// </summary>
        public DATA_OBJECT(int index, int subindex)
        {
            _name = string.Empty;
            _access = DATA_OBJECT_ACCESS.OS_COMMAND;
            _type = DATA_OBJECT_TYPE.VisibleString;
            _index = index;
            _subIndex = subindex;
            _signature = string.Empty;
        }

        /// <summary>
        /// Same defaults as the address-only constructor, with index and subindex both 0.
        /// </summary>
        public static DATA_OBJECT CreateEmpty()
        {
            return new DATA_OBJECT(string.Empty, DATA_OBJECT_ACCESS.OS_COMMAND, DATA_OBJECT_TYPE.VisibleString, 0, 0, string.Empty);
        }
    }
}
