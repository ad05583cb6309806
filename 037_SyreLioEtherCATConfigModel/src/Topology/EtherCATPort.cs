namespace SyreLio.EtherCATConfig.Model.Topology
{
    /// <summary>
    /// One port of a slave: its type, whether a link is up on it and the slave found behind it.
    /// </summary>
    public class EtherCATPort
    {
        public EtherCATPort(short id, EtherCATSlave owner, EtherCATPortType type, bool connected)
        {
            ID = id;
            Owner = owner;
            Type = type;
            Connected = connected;
        }

        public short ID { get; private set; }

        public EtherCATSlave Owner { get; private set; }

        public EtherCATPortType Type { get; private set; }

        public bool Connected { get; set; }

        public EtherCATSlave NextSlave { get; set; }

        public uint MsgRcvTime { get; set; }

        public uint ErrorsPerSecond { get; set; }

        public static bool IsSamePortTypes(EtherCATPort port1, EtherCATPort port2)
        {
            return port1 != null && port2 != null && port1.Type == port2.Type;
        }
    }
}
