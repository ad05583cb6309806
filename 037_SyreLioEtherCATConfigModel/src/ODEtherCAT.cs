using System.Collections.Generic;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// One sub-index of an object read from a slave's object dictionary over SDO.
    /// </summary>
    public class EntryODEtherCAT
    {
        public ushort Index { get; set; }

        public byte SubIndex { get; set; }

        public string Name { get; set; }

        public string DataType { get; set; }

        public short BitLen { get; set; }

        public FlagsEtherCAT Flags { get; set; }

        public long Value { get; set; }

        /// <summary>
        /// The value as text; STRING entries have no numeric form and show this instead.
        /// </summary>
        public string ValueStr { get; set; }
    }

    /// <summary>
    /// An object read from a slave's object dictionary over SDO: a simple variable keeps its
    /// flags and value on itself, a record or array keeps its sub-indexes in EntryList, keyed by
    /// the sub-index as text.
    /// </summary>
    public class ODEtherCAT : EntryODEtherCAT
    {
        public ODEtherCAT()
        {
            EntryList = new Dictionary<string, EntryODEtherCAT>();
        }

        public DataTypeNew DataTypeNew { get; set; }

        public Dictionary<string, EntryODEtherCAT> EntryList { get; private set; }
    }
}
