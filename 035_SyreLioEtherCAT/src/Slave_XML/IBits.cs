/*
 * Describes a bit-field node: optional children, nullable bit and byte lengths, a value in decimal
 * and hex, and descriptions.
 */
using System.Collections;

namespace SyreLio.EtherCAT.Slave_XML
{
    public interface IBits
    {
        bool HasChildren { get; }
        IList Children { get; }
        string OffsetDescription { get; }
        int? LengthInBits { get; set; }
        int? LengthInBytes { get; }
        int? ValueInDec { get; set; }
        string ValueInHex { get; set; }
        string Descriptions { get; set; }
    }
}
