/*
 * Pairs a Modbus data type with a display name and a default alias prefix.
 */
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Model
{
    public class GmasType
    {
        public GmasDataType DataType { get; set; }

        public string DisplayName { get; set; }

        public string DefaultAlias { get; set; }

    }
}
