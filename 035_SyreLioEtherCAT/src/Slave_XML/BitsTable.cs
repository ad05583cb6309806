/*
 * Parses one register table from slave-description XML into a BitsTable that holds a list of
 * BitsDescription bit fields. BitsTable.FromXml reads the table's Description, Offset and optional
 * Dependancy, then builds one BitsDescription per BitsDescription child, and each of those reads
 * its own Bit range and BitDescrVariant children. Both types expose HasChildren and Children, so
 * the table can be shown as a parent with its bit fields as leaves. BitsTable.GetBitsCount adds up
 * the widths that each field computes from its Bit text. FromXml appends to the lists, so calling
 * it twice on one instance duplicates their entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using Common.Logging;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class BitsTable:IBits, INotifyPropertyChanged, ICloneable
    {
        public int Offset { get; set; }
        public string OffsetStr { get; set; }
        public string Description { get; set; }
        public List<BitsDescription> ListBitsDescription { get; set; }
        public bool HasChildren
        {
            // The constructor always sets the list, so this is true even when the table has no bit
            // fields.
            get { return ListBitsDescription != null; }
        }
        public IList Children
        {
            get { return ListBitsDescription; }
        }
        /// <summary>
        /// Starts at 0, not null, so LengthInBytes returns 0 until a value is set.
        /// </summary>
        private int? lengthInBits = 0;
        public int? LengthInBits
        {
            get
            {
                return lengthInBits;
            }
            set
            {
                lengthInBits = value;
            }
        }
        public int? LengthInBytes
        {
            get
            {
                // Adds one bit before integer division by 8: 15 gives 16 / 8 = 2, 7 gives 1, and
                // 16 gives 17 / 8 = 2. A null LengthInBits makes the sum null, which is returned
                // as null.
                var lengthInBits = LengthInBits + 1;
                if (!lengthInBits.HasValue) return null;
                return lengthInBits / 8;
            }
        }
        public string Descriptions { get; set; }
        public string OffsetDescription
        {
            get { return OffsetStr + " - " + Description; }
        }
        private int? valueInDec;
        public int? ValueInDec
        {
            get {return valueInDec;}
            set {valueInDec = value;}
        }
        public string ValueInHex { get; set; }
        public int? DependancyOffset { get; set; }
        public string DependancyBit { get; set; }
        public int? DependancyBitValue { get; set; }

        public BitsTable()
        {
            ListBitsDescription = new List<BitsDescription>();
        }

        /// <summary>
        /// Adds the width of every field and reports, through bitsStart, the start of the first
        /// field that gives a non-negative start. For fields "7:4" and "3" the count is 4 + 1 = 5
        /// and bitsStart is 4. An empty list returns 0 with bitsStart left at -1.
        /// </summary>
        public int GetBitsCount(out int bitsStart)
        {
            bitsStart = -1;
            int bitsCount = 0;
            foreach (BitsDescription description in ListBitsDescription)
            {
                int buffStart;
                int count = description.GetBitsCount(out buffStart);
                if (bitsStart < 0)
                {
                    bitsStart = buffStart;
                }
                bitsCount += count;
            }
            return bitsCount;
        }

        public void FromXml(XmlNode node)
        {
            Description = XmlUtils.GetAttributeText(node, "Description");
            OffsetStr = XmlUtils.GetAttributeText(node, "Offset");
            string offsetStr = OffsetStr;
            // An offset containing "06y" or "08y" is rebuilt from its first two characters, a '0'
            // and the character at index 3, and everything from index 4 on is dropped. For
            // example, "ab06y" becomes "ab06".
            if (OffsetStr.Contains("06y") || OffsetStr.Contains("08y"))
            {
                offsetStr = OffsetStr.Substring(0, 2) + "0" + OffsetStr.Substring(3, 1);
            }
            int offset;
            // The parse result is not checked, so Offset takes whatever the helper writes to its
            // out argument. OffsetStr keeps the text as it was read.
            StringHelper.TryParseHexInt32(offsetStr, out offset);
            Offset = offset;
            
            XmlNode nodeDependancy = node.SelectSingleNode("Dependancy");
            // The Dependancy element is optional. Without it, all three dependancy properties stay
            // null.
            if(nodeDependancy != null)
            {
                DependancyOffset = XmlUtils.GetAttributeInt(nodeDependancy, "Offset");
                DependancyBit = XmlUtils.GetAttributeText(nodeDependancy, "Bit");
                DependancyBitValue = XmlUtils.GetAttributeInt(nodeDependancy, "BitValue");
            }
            XmlNode nodeBitsDescriptions = node.SelectSingleNode("BitsDescriptions");
            // Without a BitsDescriptions element the list stays empty but non-null.
            if (nodeBitsDescriptions == null)
            {
                return;
            }
            XmlNodeList nodeList = nodeBitsDescriptions.SelectNodes("BitsDescription");
            if (nodeList != null)
            {
                foreach (XmlNode nodeBitsDescription in nodeList)
                {
                    BitsDescription bitsDescription = new BitsDescription();
                    bitsDescription.FromXml(nodeBitsDescription);
                    ListBitsDescription.Add(bitsDescription);
                }
            }
        }

        #region INotifyPropertyChanged prop

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion //INotifyPropertyChanged
        private static readonly ILog Log = LogManager.GetLogger(typeof(BitsTable));

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same ListBitsDescription list
            // and BitsDescription objects with the original. Adding or editing a field through
            // either one changes both.
            BitsTable clone = (BitsTable)MemberwiseClone();
            
            return clone;
        }
    }
    /// <summary>
    /// A single bit or a bit range inside a table. It is always a leaf, so it reports no children.
    /// </summary>
    public class BitsDescription : IBits, INotifyPropertyChanged
    {
        public string Bit { get; set; }
        public string Description { get; set; }
        public string ReadWriteEnable { get; set; }
        public List<BitDescrVariant> ListBitDescrVariant { get; set; }

        public bool HasChildren
        {
            get { return false;}
        }
        public IList Children
        {
            get {return null;}
        }
        public string OffsetDescription
        {
            get {return "Bit{" + Bit + "} - " + Description;}
        }

        private int? lengthInBits = 0;
        public int? LengthInBits
        {
            get
            {
                // Always returns null, whatever the setter stored.
                return null;
            }
            set
            {
                lengthInBits = value;
            }
        }
        public int? LengthInBytes
        {
            get {return null;}
        }

        private int? valueInDec;
        public int? ValueInDec
        {
            get { return valueInDec; }
            set { valueInDec = value; }
        }
        public string ValueInHex { get; set; }

        public string Descriptions { get; set; }

        public BitsDescription()
        {
            ListBitDescrVariant = new List<BitDescrVariant>();
        }
        /// <summary>
        /// Bit is read either as "high:low" or as a single bit number. "7:4" gives endBit 7,
        /// bitsStart 4 and a width of 4, and "5" gives bitsStart 5 and a width of 1. Text that
        /// splits into more than two parts, such as "7:4:0", gives bitsStart 0 and a width of 1.
        /// </summary>
        public int GetBitsCount(out int bitsStart)
        {
            char[] separators = { ':' };
            string[] bits = Bit.Split(separators);
            int endBit;
            if (bits.Length == 2)
            {
                // The parse results are not checked, so text that is not a number leaves whatever
                // the helper writes.
                StringHelper.TryParseInt32(bits[0], out endBit);
                StringHelper.TryParseInt32(bits[1], out bitsStart);
                return endBit - bitsStart + 1;
            }
            else
            {
                if (bits.Length == 1)
                {
                    StringHelper.TryParseInt32(bits[0], out endBit);
                    bitsStart = endBit;
                    return endBit - bitsStart + 1;
                }
            }
            bitsStart = 0;
            return 1;
        }
        public void FromXml(XmlNode node)
        {
            Description = XmlUtils.GetAttributeText(node, "Description");
            Bit = XmlUtils.GetAttributeText(node, "Bit");
            // The ValueList element is optional. Without it, ListBitDescrVariant stays empty.
            XmlNode nodeValueList = node.SelectSingleNode("ValueList");
            if (nodeValueList == null)
            {
                return;
            }
            XmlNodeList nodeList = nodeValueList.SelectNodes("BitDescrVariant");
            if (nodeList != null)
            {
                foreach (XmlNode nodeBitDescrVariant in nodeList)
                {
                    BitDescrVariant bitDescrVariant = new BitDescrVariant();
                    bitDescrVariant.FromXml(nodeBitDescrVariant);
                    ListBitDescrVariant.Add(bitDescrVariant);
                }
            }
        }

        #region INotifyPropertyChanged prop

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion //INotifyPropertyChanged

        private static readonly ILog Log = LogManager.GetLogger(typeof(BitsTable));
    }
}
