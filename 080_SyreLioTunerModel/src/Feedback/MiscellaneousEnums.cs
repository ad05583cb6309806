/*
 * Two small feedback enumerations, one for digital hall use and one for auto-focus use; in
 * UseAsAutoFocusEnum, Enabled is 0x02, not 1.
 */
using SyreLio.Core.Base.Enums;
using System.ComponentModel;

namespace SyreLio.Tuner.Model.Feedback
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum HallsRegularEnum                        //Source:   HallsSampling
    {
        [EnumItem]
        NoHalls         = 0x0,
        [EnumItem]
        DigitalHalls    = 0x1
    }
}

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public enum UseAsAutoFocusEnum
    {
        Disabled = 0x00,

        Enabled = 0x02
    }
}
