namespace SyreLio.EtherCATConfig.Model.Topology
{
    /// <summary>
    /// One slave of the scanned network, identified by its position (auto-increment index),
    /// with its up to four ports.
    /// </summary>
    public class EtherCATSlave
    {
        public const short MaxPortsNumber = 4;

        /// <summary>
        /// The order in which a frame passes the ports: 0 -> 3 -> 1 -> 2 -> 0; the index is the
        /// current port, the value the next one.
        /// </summary>
        public static readonly short[] NextPortTransferSequence = { 3, 2, 0, 1 };

        public EtherCATSlave(short id)
        {
            ID = id;
            Name = "Slave " + id;
            Ports = new EtherCATPort[MaxPortsNumber];
            IncomingPortIndex = -1;
        }

        public short ID { get; private set; }

        public string Name { get; set; }

        public uint VendorID { get; set; }

        public uint ProductCode { get; set; }

        public uint Revision { get; set; }

        public ushort Alias { get; set; }

        public EtherCATPort[] Ports { get; private set; }

        public short IncomingPortIndex { get; set; }

        public EtherCATPort IncomingPort
        {
            get { return IncomingPortIndex >= 0 && IncomingPortIndex < MaxPortsNumber ? Ports[IncomingPortIndex] : null; }
        }

        public EtherCATSlave PrevSlave { get; set; }

        public short PrevPort { get; set; }

        public bool IsPortConnected(short port)
        {
            return port >= 0 && port < MaxPortsNumber && Ports[port] != null && Ports[port].Connected;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
