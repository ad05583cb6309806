/*
 * A header data unit tagged with a GMAS data type; the parameterless constructor leaves DataType
 * at its default.
 */
using SyreLio.Tools.Model.ModbusConfiguration;
using Spring.Objects.Factory.Config;

namespace SyreLio.Tools.Model
{
    public class ModbusHeaderDataUnit : HeaderDataUnit
    {
        public GmasDataType DataType { get; set; }

        public ModbusHeaderDataUnit(GmasDataType dataType)
        {
            this.DataType = dataType;
        }

        public ModbusHeaderDataUnit()
        {
        }
    }
}
