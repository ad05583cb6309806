/*
 * Explicit values; the 0 the topology XML writes for absent ports parses back as NotImplement.
 */
namespace SyreLio.EtherCATConfig.Model.Topology
{
    public enum EtherCATPortType
    {
        NotImplement = 0,
        Eeprom = 1,
        K = 2,
        Y = 3
    }
}
