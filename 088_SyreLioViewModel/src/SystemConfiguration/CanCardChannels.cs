/*
 * Lists CAN card channels 0 to 3, each with an EnumItem display label; every numeric value equals
 * its channel number.
 */
using SyreLio.Core.Base.Enums;

namespace SyreLio.View.Model.SystemConfiguration
{
    public enum CanCardChannels
    {
        [EnumItem("Channel 0")]
        Channel0 = 0,

        [EnumItem("Channel 1")]
        Channel1 = 1,

        [EnumItem("Channel 2")]
        Channel2 = 2,

        [EnumItem("Channel 3")]
        Channel3 = 3       
    }
}
