/*
 * Selects one of four digital outputs, or None at 0; each member's value equals its output number,
 * shown through EnumTypeConverter.
 */
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum Output1To4
    {
        [EnumItem]
        None = 0,
        [EnumItem]
        DigitalOutput1 = 1,
        [EnumItem]
        DigitalOutput2 = 2,
        [EnumItem]
        DigitalOutput3 = 3,
        [EnumItem]
        DigitalOutput4 = 4

    }
}
